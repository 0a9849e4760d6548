/*
 * Creates a borderless, transparent, non-activating window that stacks toast parts vertically and
 * keeps itself at the bottom-right corner of its owner. It re-places itself whenever its own size
 * changes or the owner moves or resizes. On close it unsubscribes from the owner's events, so the
 * owner keeps no handlers of a closed host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonLib.Notifications
{
    /// <summary>
    /// Окно всплывающих уведомлений в правом нижнем углу окна-владельца; новые уведомления снизу.
    /// </summary>
    public class NotificationsWindow : Window
    {
        private readonly StackPanel _panel = new StackPanel();

        public NotificationsWindow(Window owner)
        {
            Owner = owner;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            // Not activating on Show leaves focus in the owner window.
            ShowActivated = false;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = _panel;
            SizeChanged += (s, e) => Place();
            owner.LocationChanged += OnOwnerMoved;
            owner.SizeChanged += OnOwnerMoved;
            Closed += (s, e) =>
            {
                owner.LocationChanged -= OnOwnerMoved;
                owner.SizeChanged -= OnOwnerMoved;
            };
        }

        public bool IsEmpty => _panel.Children.Count == 0;

        public void Add(ToastNotifications.Core.NotificationDisplayPart part)
        {
            // Each part gets a 4-unit top gap and is appended after the others, so the newest
            // toast is at the bottom.
            part.Margin = new Thickness(0, 4, 0, 0);
            _panel.Children.Add(part);
        }

        public void Remove(ToastNotifications.Core.NotificationDisplayPart part)
        {
            _panel.Children.Remove(part);
        }

        private void OnOwnerMoved(object sender, EventArgs e)
        {
            Place();
        }

        private void Place()
        {
            Window owner = Owner;
            // A minimized owner leaves the host where it is.
            if (owner == null || owner.WindowState == WindowState.Minimized)
            {
                return;
            }
            // A maximized owner uses the work area edges; otherwise the owner's own bounds are
            // used. For example, with owner Left 100, width 800 and host width 300, Left becomes
            // 900 - 300 - 16 = 584.
            double right = owner.WindowState == WindowState.Maximized ? SystemParameters.WorkArea.Right : owner.Left + owner.ActualWidth;
            double bottom = owner.WindowState == WindowState.Maximized ? SystemParameters.WorkArea.Bottom : owner.Top + owner.ActualHeight;
            Left = right - ActualWidth - 16;
            Top = bottom - ActualHeight - 16;
        }
    }
}
