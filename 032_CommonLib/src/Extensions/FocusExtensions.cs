using System.Windows;
using System.Windows.Input;

namespace CommonLib.Extensions
{
    /// <summary>
    /// Predicts Tab and Shift+Tab targets by briefly moving real keyboard focus and then restoring
    /// it.
    /// </summary>
    public static class FocusExtensions
    {
        /// <summary>
        /// Определяет, какой контрол станет следующим по Tab.
        /// </summary>
        public static UIElement PredictNextControlOnTab(this UIElement currentElement)
        {
            return PredictFocus(currentElement, FocusNavigationDirection.Next);
        }

        /// <summary>
        /// Определяет, какой контрол будет предыдущим по Shift+Tab.
        /// </summary>
        public static UIElement PredictPreviousControlOnTab(this UIElement currentElement)
        {
            return PredictFocus(currentElement, FocusNavigationDirection.Previous);
        }

        /// <summary>
        /// Основной метод: симулирует фокус и возвращает целевой контрол без реального смещения фокуса.
        /// </summary>
        private static UIElement PredictFocus(UIElement element, FocusNavigationDirection direction)
        {
            // A null element gives null, so callers can chain the call without a check.
            if (element == null) return null;

            var request = new TraversalRequest(direction);
            var before = Keyboard.FocusedElement; // сохраняем, чтобы вернуть фокус обратно
            // This really moves keyboard focus; the target is read from where focus landed, and
            // the old focus is restored below.
            element.MoveFocus(request);
            var after = Keyboard.FocusedElement;   // новый элемент под фокусом после смещения
            (before as UIElement)?.Focus();

            // Null when focus landed on something that is not a UIElement, or nowhere.
            return after as UIElement;
        }
    }
}
