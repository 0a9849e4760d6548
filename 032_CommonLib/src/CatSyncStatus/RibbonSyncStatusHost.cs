/*
 * Lazily creates one CatSyncStatus for a DevExpress ribbon window and shows it through a
 * BarStaticItem found by name. The item's data template is built from a factory that returns that
 * same instance. If the placeholder has a HoverForeground, it is copied onto the control. Repeated
 * ShowSyncStatus calls return the cached control. CloseSyncStatus only drops the reference, so the
 * next call builds a new control and a new template.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;

namespace CommonLib.CatSyncStatus
{
    public class RibbonSyncStatusHost : ICatSyncStatusHost
    {
        private readonly DXRibbonWindow _window;
        private CatSyncStatus _syncStatus = null;
        private readonly string _placeholderName;
        private Func<object> _factory;

        public RibbonSyncStatusHost(DXRibbonWindow window, string placeholderName = "catSyncStatusPlaceholder")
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
                
                // The delegate reads the _syncStatus field each time it is invoked, not a copy
                // taken here.
                _factory =  delegate
                {
                    return _syncStatus;
                };
                    
                // If no BarStaticItem has this name, the control is still created, cached and
                // returned, but it is never shown.
                if (_window.FindName(_placeholderName) is BarStaticItem barItem)
                {
                    barItem.IsVisible       = true;
                    barItem.ContentTemplate = TemplateGenerator.CreateDataTemplate(_factory);
                    
                    var hoverForeground = CatSyncStatusProperties.GetHoverForeground(element: barItem);
                    if(hoverForeground != null)
                        _syncStatus.SetValue(dp: CatSyncStatusProperties.HoverForegroundProperty, value: hoverForeground);
                }
            }
            return _syncStatus;
        }

        /// <summary>
        /// Просто сбрасываем ссылку, т.к. экземпляр оборачивается во временную обертку
        /// </summary>
        public void CloseSyncStatus()
        {
            _syncStatus = null;
        }
    }
}
