/*
 * Window whose key handlers make Enter refresh the sender's binding and move focus to the next
 * control, and make Backspace or Delete clear a DevExpress combo box to null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using CommonLib;
using CommonControl;
using System.Windows.Threading;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for PropertyTD.xaml
    /// </summary>
    public partial class PropertyTD : Window
    {
        public PropertyTD()
        {
            InitializeComponent();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Does nothing when no element has keyboard focus; otherwise the sender's binding is
            // refreshed before focus moves on.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);

                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void ComboBoxEdit1_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace and Delete empty the whole value rather than edit its text; the sender is
            // expected to be a ComboBoxEdit.
            if (Key.Back == e.Key || Key.Delete == e.Key)
            {
                (sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue = null;
            }
        }
    }
}
