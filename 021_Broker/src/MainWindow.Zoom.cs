using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Core;

namespace Broker
{
    /// <summary>
    /// The zoom of the document pages (moved from MainWindow.Pages.cs: the status bar's zoom buttons use it).
    /// </summary>
    public partial class MainWindow
    {
        public double ScaleFactor
        {
            get { return fScaleFactor; }
            set
            {
                fScaleFactor = value;
                SetPageScale(Tabs.SelectedItem as DXTabItem);
            }
        }

        /// <summary>
        /// The zoom in percent (the ribbon's scale menu gives 75, 100, 150, 200).
        /// </summary>
        public int ScalePersent
        {
            get { return (int)Math.Round(fScaleFactor * 100); }
            set { ScaleFactor = value / 100.0; }
        }

        /// <summary>
        /// Zooms a document page: the page in the tab's ScrollViewer gets its fixed size (PageInfo.Width, Height)
        /// and the scale, so the scroll bars follow the zoomed size. Tabs of other kinds are left as they are.
        /// </summary>
        private void SetPageScale(DXTabItem tab)
        {
            ScrollViewer scroll = tab?.Content as ScrollViewer;
            PageInfo info = tab?.Tag as PageInfo;
            if (scroll == null || info == null)
                return;
            scroll.Tag = fScaleFactor;
            if (scroll.Content is FrameworkElement page)
            {
                if (info.Width > 0)
                    page.Width = info.Width;
                if (info.Height > 0)
                    page.Height = info.Height;
                page.LayoutTransform = new ScaleTransform(fScaleFactor, fScaleFactor);
            }
        }
    }
}
