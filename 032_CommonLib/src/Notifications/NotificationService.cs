/*
 * Acts as a singleton that puts each toast into one NotificationsWindow per owner window. _shown
 * maps each notification id to its notification, owner and host. A host is reused for every toast
 * of the same owner and closed once its last toast is removed. When a window is unregistered, its
 * toasts are removed and re-shown as clones in another owner chosen by FindOwner, or dropped if
 * none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrokerDataClasses;
using CommonLib.Services;

namespace CommonLib.Notifications
{
    /// <summary>
    /// Показывает уведомления в окнах программы, зарегистрированных как INotifiableWindow. Уведомление
    /// без живого владельца показывается в активном окне; при закрытии окна его уведомления
    /// переходят в другое зарегистрированное окно.
    /// </summary>
    public sealed class NotificationService : INotificationService
    {
        /// <summary>
        /// Lazy creates the single instance on first use; its default mode allows only one creation
        /// across threads.
        /// </summary>
        private static readonly Lazy<NotificationService> Instance = new Lazy<NotificationService>(() => new NotificationService());

        private readonly List<INotifiableWindow> _windows = new List<INotifiableWindow>();
        private readonly Dictionary<int, Shown> _shown = new Dictionary<int, Shown>();

        private sealed class Shown
        {
            public Notification Notification;
            public Window Owner;
            public NotificationsWindow Host;
        }

        public static INotificationService Ref()
        {
            return Instance.Value;
        }

        public void ShowNotification(INotification notification)
        {
            // Only Notification instances can be shown; any other INotification is ignored.
            if (!(notification is Notification toast))
            {
                return;
            }
            Window owner = toast.GetOwner() ?? FindOwner(null);
            // With no owner available, the toast is dropped, not queued.
            if (owner == null)
            {
                return;
            }
            NotificationsWindow host = _shown.Values.FirstOrDefault(s => s.Owner == owner)?.Host;
            if (host == null)
            {
                host = new NotificationsWindow(owner);
            }
            host.Add(toast.DisplayPart);
            // Keyed by Id so that RemoveNotification can later find the host that holds the
            // display part.
            _shown[toast.Id] = new Shown { Notification = toast, Owner = owner, Host = host };
            // A reused host that is already visible is not shown again.
            if (!host.IsVisible)
            {
                host.Show();
            }
        }

        public void RegisterWindow(INotifiableWindow window)
        {
            if (!_windows.Contains(window))
            {
                _windows.Add(window);
            }
        }

        public void UnregisterWindow(INotifiableWindow window)
        {
            _windows.Remove(window);
            Window closed = window as Window;
            // The list is copied with ToList because RemoveNotification changes _shown during the
            // loop below.
            List<Shown> moving = _shown.Values.Where(s => s.Owner == closed).ToList();
            // The closing window is excluded, so toasts are never moved back to it.
            Window next = FindOwner(closed);
            foreach (Shown shown in moving)
            {
                // Removing the toast may close the old host if it becomes empty, before the clone
                // gets a host under the new owner.
                RemoveNotification(shown.Notification.Id);
                if (next != null)
                {
                    ShowNotification(shown.Notification.CloneForWindow(next));
                }
            }
        }

        public void RemoveNotification(int id)
        {
            if (!_shown.TryGetValue(id, out Shown shown))
            {
                return;
            }
            _shown.Remove(id);
            shown.Host.Remove(shown.Notification.DisplayPart);
            if (shown.Host.IsEmpty)
            {
                shown.Host.Close();
            }
        }

        /// <summary>
        /// Активное зарегистрированное окно, иначе главное окно программы (кроме исключённого).
        /// </summary>
        private Window FindOwner(Window except)
        {
            Window active = _windows.OfType<Window>().FirstOrDefault(w => w != except && w.IsActive);
            if (active != null)
            {
                return active;
            }
            Window main = Bootstrap.Container.Resolve<IActiveWindowProvider>().GetActiveOrMain();
            // The provider's window is used unless it is the excluded one. In that case the first
            // other registered window is used, or null if there is none.
            return main != except ? main : _windows.OfType<Window>().FirstOrDefault(w => w != except);
        }
    }
}
