using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Окна программы для элементов управления.
    /// </summary>
    public static partial class WindowHelper
    {
        /// <summary>
        /// Окно, в котором находится элемент (владелец для сообщений); null, если элемент не в окне.
        /// </summary>
        public static Window GetWindow(DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element);
        }
    }
}
