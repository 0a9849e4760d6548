/*
 * A WPF user control with one key handler: pressing Return refreshes the sender's binding, then
 * moves keyboard focus to the next element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Permissions;

using BrokerDataClasses;
using CommonLib;

namespace Broker.GTD
{
    public partial class eG20 : UserControl
    {
        public eG20()
        {
            InitializeComponent();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // With nothing focused, Return does nothing, since the cast below needs a focused
            // element.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
