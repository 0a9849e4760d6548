/*
 * Shows a single CatSyncStatus inside a ContentControl placeholder of a plain WPF window. The
 * control is created on the first ShowSyncStatus call and reused after that. The placeholder's
 * HoverForeground brush, when set, is copied to the control. CloseSyncStatus clears and collapses
 * the placeholder and forgets the instance, so a later ShowSyncStatus creates a fresh control.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonLib.CatSyncStatus
{
    public class WindowSyncStatusHost : ICatSyncStatusHost
    {
        private readonly Window _window;
        private CatSyncStatus _syncStatus = null;
        private readonly string _placeholderName;

        public WindowSyncStatusHost(Window window, string placeholderName = "catSyncStatusPlaceholder")
        {
            _window          = window;
            _placeholderName = placeholderName;
        }

        public CatSyncStatus ShowSyncStatus()
        {
            if (_syncStatus == null)
            {
                _syncStatus = new CatSyncStatus()
                {
                    Owner = _window,
                };

                // A missing placeholder, or one that is not a ContentControl, leaves the control
                // created and cached but not displayed.
                if (_window.FindName(_placeholderName) is ContentControl contentControl)
                {
                    contentControl.Content    = _syncStatus;
                    contentControl.Visibility = Visibility.Visible;

                    var hoverForeground = CatSyncStatusProperties.GetHoverForeground(element: contentControl);
                    if(hoverForeground != null)
                        _syncStatus.SetValue(dp: CatSyncStatusProperties.HoverForegroundProperty, value: hoverForeground);
                }
            }
            return _syncStatus;
        }
        
        public void CloseSyncStatus()
        {
            // Calling close twice, or before any show, does nothing.
            if (_syncStatus != null)
            {
                if (_window.FindName(_placeholderName) is ContentControl contentControl)
                {
                    contentControl.Content    = null;
                    contentControl.Visibility = Visibility.Collapsed;
                }
                _syncStatus = null;
            }
        }
    }
}
