using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace BrokerDataClasses
{
    public static partial class WindowHelper
    {
        /// <summary>
        /// Прокручивает содержимое так, чтобы элемент был виден.
        /// </summary>
        public static void BringIntoView(FrameworkElement element)
        {
            element?.BringIntoView();
        }

        /// <summary>
        /// Подсвечивает элемент (красное свечение на две секунды), чтобы показать, к какой графе
        /// перешёл пользователь.
        /// </summary>
        public static void HighlightControl(FrameworkElement element)
        {
            if (element == null)
                return;
            Effect previous = element.Effect;
            element.Effect = new DropShadowEffect { Color = Colors.Red, ShadowDepth = 0, BlurRadius = 15, Opacity = 1 };
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            timer.Tick += delegate
            {
                timer.Stop();
                element.Effect = previous;
            };
            timer.Start();
        }
    }
}
