/*
 * Handler for KeyDown events that makes Return move focus the way Tab does.
 */
using System.Windows;
using System.Windows.Input;

namespace RateViewer.Helpers
{
    public static class FocusHelper
    {
        /// <summary>
        /// Enter переводит фокус на следующий элемент, Shift+Enter - на предыдущий.
        /// </summary>
        public static void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var element = e.OriginalSource as UIElement;
                if (element != null)
                {
                    // Shift alone moves focus back. Any other modifier combination, such as
                    // Ctrl+Shift, moves it forward.
                    element.MoveFocus(new TraversalRequest(e.KeyboardDevice.Modifiers == ModifierKeys.Shift ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
                }
                // Return is marked handled in every case, including when the source is not a
                // UIElement.
                e.Handled = true;
            }
        }
    }
}
