/*
 * Positions windows and reveals panels in the WPF UI. Center and AlignToOwnerBottom first pick a
 * target rectangle: the owner's position and actual size, or the screen work area when there is no
 * owner. They then set Left and Top from the window's measured size. InvokeTransition shows a
 * transitioning panel either at once or after a dispatcher-timer delay.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MahApps.Metro.Controls;

namespace BrokerDataClasses
{
    public static partial class WindowHelper
    {
        /// <summary>
        /// Ставит окно по центру владельца (toOwner и владелец есть) или рабочей области экрана.
        /// </summary>
        public static void Center(Window window, bool toOwner)
        {
            // Layout is forced first so ActualWidth and ActualHeight reflect the content. Before
            // the first measure they can still be 0, so the assigned Width and Height are used
            // instead.
            window.UpdateLayout();
            double width = window.ActualWidth > 0 ? window.ActualWidth : window.Width;
            double height = window.ActualHeight > 0 ? window.ActualHeight : window.Height;
            Rect area = toOwner && window.Owner != null
                ? new Rect(window.Owner.Left, window.Owner.Top, window.Owner.ActualWidth, window.Owner.ActualHeight)
                : SystemParameters.WorkArea;
            // Example: a window 400 wide inside an owner at Left 100 and 1000 wide gets Left 100 +
            // (1000 - 400) / 2 = 400.
            window.Left = area.Left + (area.Width - width) / 2;
            window.Top = area.Top + (area.Height - height) / 2;
        }

        /// <summary>
        /// Прижимает окно к нижнему краю владельца (без владельца - рабочей области), по центру по ширине;
        /// stretch - во всю ширину владельца.
        /// </summary>
        public static void AlignToOwnerBottom(Window window, bool stretch)
        {
            Rect area = window.Owner != null
                ? new Rect(window.Owner.Left, window.Owner.Top, window.Owner.ActualWidth, window.Owner.ActualHeight)
                : SystemParameters.WorkArea;
            if (stretch)
            {
                window.Width = area.Width;
            }
            // The layout pass comes after the width change, so the measured size used below
            // already reflects the stretched width.
            window.UpdateLayout();
            double width = window.ActualWidth > 0 ? window.ActualWidth : window.Width;
            double height = window.ActualHeight > 0 ? window.ActualHeight : window.Height;
            window.Left = area.Left + (area.Width - width) / 2;
            window.Top = area.Bottom - height;
        }

        /// <summary>
        /// Через milliseconds показывает панель с переходом type.
        /// </summary>
        public static void InvokeTransition(TransitioningContentControl control, int milliseconds, TransitionType type)
        {
            void Show()
            {
                control.Transition = type;
                control.Visibility = Visibility.Visible;
            }

            // A zero or negative delay shows the panel at once, without a timer.
            if (milliseconds <= 0)
            {
                Show();
                return;
            }
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += delegate
            {
                // The timer stops on its first tick, so the panel is shown only once.
                timer.Stop();
                Show();
            };
            timer.Start();
        }
    }
}
