/*
 * Hosts the contact fields; pressing Enter in a field moves keyboard focus to the next element,
 * the way Tab would.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.CommonControls
{
    /// <summary>
    /// Interaction logic for Contacts.xaml
    /// </summary>
    public partial class Contacts : UserControl
    {
        public Contacts()
        {
            InitializeComponent();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Only Return moves focus; every other key passes through untouched.
            if(e.Key == Key.Return)
            {
                (Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        } 
    }
}
