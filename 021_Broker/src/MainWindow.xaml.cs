/*
 * Opens or re-focuses the document form tabs in the main window's Tabs control. Each Open method
 * first scans Tabs.Items for a tab whose PageInfo Tag has the wanted PageType; if one exists it
 * selects it, reapplies SetPageScale and stops, otherwise it builds a new DXTabItem and PageInfo.
 * Most forms sit on a Canvas inside a ScrollViewer, with a LayerManager that owns the page as its
 * layer at (0, 0). The rest put the page straight into the tab. All of them read the window's
 * shared fDTS, fDTS2, fData, fKTS and fScaleFactor fields.
 */
using BrokerDataClasses;
using CommonLib.Notifications;
using Core;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Sector.Account;
using STS.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;

namespace Broker
{
    public partial class MainWindow: IOpenDocuments
    {
        /// <summary>
        /// Shows the DTS-2 main sheet, creating its tab once. The page is a layer on a canvas in a
        /// scroll viewer, so it is scaled through the LayerManager path rather than being placed
        /// directly in the tab.
        /// </summary>
        public void OpenDTS2Main()
        {
            // Each tab in Tabs must carry a PageInfo in Tag: the cast uses "as" and then reads
            // Type, so a tab with no PageInfo makes this scan throw NullReferenceException. A
            // match selects the existing tab and reapplies scaling, so a second call never creates
            // a duplicate.
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS2Main)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            // The page is bound to the shared fDTS2 object, so edits made on this tab and on the
            // DTS23456 tabs opened below all go to the same data.
            Broker.DTS2.DTSMain page = new Broker.DTS2.DTSMain(fDTS2); 

            DXTabItem tab = new DXTabItem();
            // The main sheet cannot be hidden by the user, unlike the method-specific DTS-2 tabs.
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            tab.Header = "ДТС-2 (Осн. лист)";

            // The visibility handler is attached before the tab is added to Tabs, so it is already
            // in place when the tab first becomes visible.
            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);

            ScrollViewer scrollViewer = new ScrollViewer();
            // The current scale factor is stored on the scroll viewer's Tag at creation time.
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            tab.Content = scrollViewer;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS2Main;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            Canvas canvas = new Canvas();

            // The canvas gets only a nominal height of 10 here. The page's real size is kept on
            // PageInfo further down.
            canvas.Height = 10;

            scrollViewer.Content = canvas;

            // The LayerManager wraps this tab's canvas and gets the window as Owner. The page is
            // added as its layer at (0, 0), and the page is handed the same manager, so the page
            // and its tab share one LayerManager instance.
            pageInfo.LayerManager = new LayerManager(canvas);
            pageInfo.LayerManager.Owner = this;
            pageInfo.LayerManager.AddLayer(0, 0, page);
            page.fLayerManager = pageInfo.LayerManager;

            // The sheet's nominal size is 876 wide by 1304 high. DTS1 and the KTS sheets set their
            // own values in the same way.
            pageInfo.Width = 876;
            pageInfo.Height = 1304;

            // The new tab is selected before SetPageScale runs, in the same order as the reuse
            // branch above.
            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }

        /// <summary>
        /// Opens the DTS-2 edit list for methods 2, 3 and 6. It uses the DTS23456 control in DTS236
        /// mode on the shared fDTS2.
        /// </summary>
        void OpenDTS236()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS236)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            // One control class, DTS23456, serves four tabs. DTSEditListType picks the list, and
            // PageInfo.Type keeps each variant in its own tab.
            Broker.DTS2.DTS23456 page = new Broker.DTS2.DTS23456(fDTS2, Broker.DTS2.DTSEditListType.DTS236);
            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТС-2 (методы 2, 3, 6)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);
            // The page is the tab's content directly, with no scroll viewer, canvas or
            // LayerManager. For that reason PageInfo gets no Width, Height or LayerManager.
            tab.Content = page;

            page.HorizontalAlignment = HorizontalAlignment.Stretch;
            page.VerticalAlignment = VerticalAlignment.Stretch;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS236;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            // A newly created tab here is scaled but not made the selected tab. Only the reuse
            // branch sets SelectedItem.
            SetPageScale(tab);
        }

        /// <summary>
        /// Same as OpenDTS236, but builds the DTS46 list and a hideable tab of type DTS46.
        /// </summary>
        void OpenDTS46()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS46)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            Broker.DTS2.DTS23456 page = new Broker.DTS2.DTS23456(fDTS2, Broker.DTS2.DTSEditListType.DTS46);
            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТС-2 (Методы 4, 6)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);
            tab.Content = page;

            page.HorizontalAlignment = HorizontalAlignment.Stretch;
            page.VerticalAlignment = VerticalAlignment.Stretch;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS46;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            SetPageScale(tab);
        }

        /// <summary>
        /// Same pattern as OpenDTS236, using the DTS56 edit list and the DTS56 page type.
        /// </summary>
        public void OpenDTS56()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS56)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            Broker.DTS2.DTS23456 page = new Broker.DTS2.DTS23456(fDTS2, Broker.DTS2.DTSEditListType.DTS56);
            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТС-2 (Методы 5, 6)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);
            tab.Content = page;

            page.HorizontalAlignment = HorizontalAlignment.Stretch;
            page.VerticalAlignment = VerticalAlignment.Stretch;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS56;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            SetPageScale(tab);
        }

        /// <summary>
        /// Same pattern as OpenDTS236. The control is built with DTSEditListType.DTS6_1 and the tab
        /// is registered as PageType.DTS61.
        /// </summary>
        public void OpenDTS61()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS61)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            Broker.DTS2.DTS23456 page = new Broker.DTS2.DTS23456(fDTS2, Broker.DTS2.DTSEditListType.DTS6_1);
            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТС-2 (Метод 6 на основе метода 1)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);
            tab.Content = page;

            page.HorizontalAlignment = HorizontalAlignment.Stretch;
            page.VerticalAlignment = VerticalAlignment.Stretch;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS61;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            SetPageScale(tab);
        }

        /// <summary>
        /// Opens DTS1 and keeps the page class in step with fData.Resolution. Resolution 2 needs
        /// DTSMain1, and any other value, or a null fData, needs DTSMain1Legacy. An existing tab
        /// with the wrong class is replaced at the same position instead of being reused.
        /// </summary>
        public void OpenDTS1()
        {
            DevExpress.Xpf.Core.DXTabItem existingTab = null;
            int tabIndex = -1;
            // The scan remembers both the tab and its position, and stops at the first match so a
            // later duplicate is ignored.
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS1)
                {
                    existingTab = item;
                    tabIndex = Tabs.Items.IndexOf(item);
                    break;
                }

            // A null fData counts as the legacy case. The compatibility check below uses
            // resolution 1 for the same situation.
            bool useRes2Page = fData != null && fData.Resolution == 2;
            if (existingTab != null)
            {
                PageInfo existingPageInfo = existingTab.Tag as PageInfo;
                // The control type is read from the tab's active layer. If the PageInfo,
                // LayerManager or ActiveLayer is null, the type is null and the tab is treated as
                // incompatible.
                Type existingControlType = existingPageInfo?.LayerManager?.ActiveLayer?.GetType();
                // Example: the tab holds DTSMain1Legacy and fData.Resolution is now 2. The check
                // returns false, so the tab is removed and rebuilt with DTSMain1 instead of being
                // selected.
                if (IsDts1ControlTypeCompatible(existingControlType, fData?.Resolution ?? 1))
                {
                    Tabs.SelectedItem = existingTab;
                    SetPageScale(existingTab);
                    return;
                }

                // Removing the tab lowers Tabs.Items.Count by one. The saved tabIndex was at most
                // Count minus one before the removal, so it still passes the insert check below.
                Tabs.Items.Remove(existingTab);
            }

            UserControl control;
            if (useRes2Page)
            {
                DTSMain1 page2 = new DTSMain1();
                // fDTS is cast to DTS1 explicitly, so an fDTS of any other type throws
                // InvalidCastException here, before any tab is added.
                page2.DataSource = (DTS1)fDTS;
                page2.Tag = fData;
                page2.MainWindow = this;
                control = page2;
            }
            else
            {
                DTSMain1Legacy page1 = new DTSMain1Legacy();
                page1.DataSource = (DTS1)fDTS;
                page1.Tag = fData;
                page1.MainWindow = this;
                control = page1;
            }

            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            tab.Header = "ДТС1";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            // With no earlier tab, tabIndex stays -1 and the tab is appended. A rebuilt tab goes
            // back into its old slot; for example, a tab removed from index 2 is inserted at 2.
            if (tabIndex >= 0 && tabIndex <= Tabs.Items.Count)
            {
                Tabs.Items.Insert(tabIndex, tab);
            }
            else
            {
                Tabs.Items.Add(tab);
            }

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            tab.Content = scrollViewer;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS1;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            Canvas canvas = new Canvas();

            canvas.Height = 10;

            scrollViewer.Content = canvas;

            pageInfo.LayerManager = new LayerManager(canvas);
            pageInfo.LayerManager.Owner = this;
            pageInfo.LayerManager.AddLayer(0, 0, control);
            // fLayerManager is not shared by the two page classes, so the back-reference is set
            // through a type test for each variant.
            if (control is DTSMain1 typedPage2)
            {
                typedPage2.fLayerManager = pageInfo.LayerManager;
            }
            else if (control is DTSMain1Legacy typedPage1)
            {
                typedPage1.fLayerManager = pageInfo.LayerManager;
            }

            // The DTS1 sheet's nominal size is 884 by 1073, for either page class.
            pageInfo.Width = 884;
            pageInfo.Height = 1073;

            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }

        /// <summary>
        /// Matches the exact runtime type only. Resolution 2 accepts only DTSMain1, and any other
        /// resolution accepts only DTSMain1Legacy, so a subclass of either never counts as
        /// compatible.
        /// </summary>
        public static bool IsDts1ControlTypeCompatible(Type controlType, int resolution)
        {
            // A null type, for example from a tab with no active layer, always counts as
            // incompatible and forces a rebuild.
            if (controlType == null)
                return false;

            bool useRes2Page = resolution == 2;
            if (useRes2Page)
                return controlType == typeof(DTSMain1);

            return controlType == typeof(DTSMain1Legacy);
        }

        /// <summary>
        /// Opens DTS2. Unlike most Open methods, it builds a fresh DTSMain2 on every call, so a
        /// reused tab gets a new page bound to the current fData.
        /// </summary>
        public void OpenDTS2()
        {
            // The page is created and bound before the scan because both the reuse branch and the
            // new-tab branch need it.
            DTSMain2 page = new DTSMain2();
            page.DataSource = fData;
            page.Tag = fData;

            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS2)
                {
                    // This puts the page into the ScrollViewer built when the tab was first created.
                    if (item.Content is ScrollViewer existingViewer)
                        existingViewer.Content = page;
                    else
                        item.Content = page;
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            tab.Header = "ДТС2";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);

            // This scroll viewer gets no scale-factor Tag and keeps the default scroll bar
            // settings. There is no canvas or LayerManager, and PageInfo gets no size.
            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            tab.Content = scrollViewer;

            scrollViewer.Content = page;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS2;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }
        /// <summary>
        /// Opens the DTS1 additional sheet once. The DTS3 page receives the canvas and the window
        /// in its constructor and is also registered as that canvas's layer.
        /// </summary>
        public void OpenDTS3()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS3)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТС1 (Доп. лист)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);

            // The canvas is stored in the canvasDTS3 field and placed directly in the tab, with no
            // scroll viewer. The field is only reassigned when a new tab is built.
            canvasDTS3 = new Canvas();
            canvasDTS3.HorizontalAlignment = HorizontalAlignment.Stretch;
            canvasDTS3.VerticalAlignment = VerticalAlignment.Stretch;
            tab.Content = canvasDTS3;

            // As in OpenDTS1, fDTS is cast explicitly to DTS1, and the cast throws if fDTS is
            // another type.
            Broker.DTS.DTS3 page = new Broker.DTS.DTS3((DTS1)fDTS, canvasDTS3, this);
            page.Tag = fData;
            page.MainWindow = this;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS3;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            pageInfo.LayerManager = new LayerManager(canvasDTS3);
            pageInfo.LayerManager.Owner = this;
            pageInfo.LayerManager.AddLayer(0, 0, page);
            page.fLayerManager = pageInfo.LayerManager;

            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }

        /// <summary>
        /// Opens the DTS2 additional sheet. Like OpenDTS2, it builds a new DTS4 on every call and
        /// puts it into an existing tab, so that tab shows the current fData.
        /// </summary>
        public void OpenDTS4()
        {
            Broker.DTS.DTS4 page = new Broker.DTS.DTS4();
            page.DataSource = fData;
            page.Tag = fData;

            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.DTS4)
                {
                    // The tab's whole content is replaced with the new page, because this tab has
                    // no scroll viewer around it.
                    item.Content = page;
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            tab.Header = "ДТС2 (Доп. лист)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            Tabs.Items.Add(tab);

            tab.Content = page;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.DTS4;
            pageInfo.Index = 0;
            tab.Tag = pageInfo;

            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }

        /// <summary>
        /// Opens the KTS-1 main sheet once. The page, bound to fKTS, is stored both as the layer
        /// and as PageInfo.UC so other code can reach the control through the tab's PageInfo.
        /// </summary>
        public void OpenKTSMain()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.KTS)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            DXTabItem tab = new DXTabItem();
            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.False;
            tab.Header = "КТС-1";

            Tabs.Items.Add(tab);

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Canvas canvas = new Canvas();

            canvas.Height = 10;

            scrollViewer.Content = canvas;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.KTS;
            pageInfo.Index = 0;

            // The LayerManager is created before the page and gets its Owner only after the page
            // has been added as a layer. The other canvas-based methods set Owner first.
            pageInfo.LayerManager = new LayerManager(canvas); 

            Broker.KTS.KTSMain2 page = new Broker.KTS.KTSMain2();
            pageInfo.UC = page;
            pageInfo.LayerManager.AddLayer(0, 0, page);
            
            page.LayerManager = pageInfo.LayerManager;
            pageInfo.LayerManager.Owner = this;

            // DataSource and Tag both take fKTS, not fData, so this sheet follows the KTS object
            // and not the declaration data.
            page.DataSource = fKTS;
            page.Tag = fKTS;

            tab.Tag = pageInfo;

            pageInfo.Width = 953;
            pageInfo.Height = 1225;
            
            tab.Content = scrollViewer;
            // g1_1 gets focus while the tab is built, before the tab is selected.
            page.g1_1.Focus();

            // Here SetPageScale runs before the new tab is selected, which is the reverse of the
            // DTS methods' order.
            SetPageScale(tab);
            Tabs.SelectedItem = tab;
        }

        /// <summary>
        /// Opens the KTS-2 goods sheet. When move is true, it also positions the sheet on the last
        /// entry of fKTS.Goodys, both for an existing tab and for a new one.
        /// </summary>
        public void OpenKTSGoody(bool move = false)
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.KTSGoody)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    if (move)
                    {
                        PageInfo movePageInfo = item.Tag as PageInfo;
                        if (movePageInfo != null)
                        {
                            // The control is found through PageInfo.UC. GoodyIndex becomes Count
                            // minus one, for example 2 when there are three goods. With an empty
                            // Goodys list it becomes -1.
                            Broker.KTS.KTSGoods2 page0 = movePageInfo.UC as Broker.KTS.KTSGoods2;
                            if (page0 != null)
                                page0.GoodyIndex = fKTS.Goodys.Count - 1;
                        }   
                    }
                    return;
                }

            DXTabItem tab = new DXTabItem();
            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            // AllowHide is not set, so this tab keeps DXTabItem's default hide behaviour, unlike
            // KTS-1 which sets False.
            tab.Header = "КТС-2";

            Tabs.Items.Add(tab);

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            Canvas canvas = new Canvas();

            canvas.Height = 10;

            scrollViewer.Content = canvas;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.KTSGoody;
            pageInfo.Index = 0;
            
            pageInfo.LayerManager = new LayerManager(canvas); 

            Broker.KTS.KTSGoods2 page = new Broker.KTS.KTSGoods2();
            pageInfo.UC = page;
            pageInfo.LayerManager.AddLayer(0, 0, page);
            page.LayerManager = pageInfo.LayerManager;
            pageInfo.LayerManager.Owner = this;
            
            page.DataSource = fKTS;
            page.Tag = fKTS;

            tab.Tag = pageInfo;

            pageInfo.Width = 953;
            // The nominal height is 600, compared with 1225 for KTS-1. Both sheets are 953 wide.
            pageInfo.Height = 600;
            
            tab.Content = scrollViewer;

            SetPageScale(tab);
            Tabs.SelectedItem = tab;
            // This runs after the tab is created and selected, so GoodyIndex is set on a page that
            // is already laid out in the tab.
            if (move)
            {
                PageInfo pageInfo0 = tab.Tag as PageInfo;
                Broker.KTS.KTSGoods2 page0 = pageInfo0.UC as Broker.KTS.KTSGoods2;
                if (page0 != null)
                    page0.GoodyIndex = fKTS.Goodys.Count - 1;
            }
        }

        /// <summary>
        /// Switches the goods view to the GTD goods sheet. Any ListGoodys tab is always removed
        /// first, even when no GTDGoodys tab is shown afterwards.
        /// </summary>
        public void OpenGTDGoodys()
        {
            // isLock is held true only while the list tab is removed. The finally block resets it
            // to false even if the removal throws.
            isLock = true;
            try
            {
                // The loop walks backwards so a removal does not shift tabs that are still to be
                // checked. It stops after the first ListGoodys tab found from the end.
                for (int i = Tabs.Items.Count - 1; i >=0 ; i--)
                    if ((((DXTabItem)Tabs.Items[i]).Tag as PageInfo).Type == PageInfo.PageType.ListGoodys)
                    {
                        Tabs.Items.Remove(Tabs.Items[i]);
                        break;
                    }
            }
            finally
            {
                isLock=false;
            }
            
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.GTDGoodys)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            // With exactly one good, no additional sheet is created. In that case the call only
            // removes the list tab, if there was one.
            if (fData.Goodys.Count == 1)
                return;

            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТ (доб. лист)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            // The new tab goes at position 1, just after the first tab. This needs at least one
            // tab already in Tabs, because Insert(1, ...) on an empty collection throws.
            Tabs.Items.Insert(1, tab);

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            tab.Content = scrollViewer;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.GTDGoodys;
            pageInfo.Index = 0;

            // Unlike the DTS and KTS canvases, this canvas gets no height of 10. Its nominal size
            // of 924 by 505 is kept on PageInfo instead.
            Canvas canvas = new Canvas();
            scrollViewer.Content = canvas;

            var page = new Broker.GTD.GTDGoods();
            pageInfo.UC = page;

            pageInfo.LayerManager = new LayerManager(canvas);
            pageInfo.LayerManager.AddLayer(0, 0, page);
            page.LayerManager = pageInfo.LayerManager;
            pageInfo.LayerManager.Owner = this;

            page.DataSource = fData;
            // The page is pinned to the canvas top. The layer was added at (0, 0), and this sets
            // the Canvas.Top attached property as well.
            Canvas.SetTop(page, 0);

            tab.Tag = pageInfo;

            pageInfo.Width = 924;
            pageInfo.Height = 505;

            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }

        /// <summary>
        /// Opens the GTD goods list tab once and places it directly after the GTD goods sheet when
        /// one exists.
        /// </summary>
        public void OpenListGoodys()
        {
            foreach (DXTabItem item in Tabs.Items)
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.ListGoodys)
                {
                    Tabs.SelectedItem = item;
                    SetPageScale(item);
                    return;
                }

            // The default position is 1. The loop does not stop early, so with several GTDGoodys
            // tabs the last one wins. For example, a GTDGoodys tab at index 1 gives index 2.
            int index = 1;
            foreach (DXTabItem item in Tabs.Items) { 
                if ((item.Tag as PageInfo).Type == PageInfo.PageType.GTDGoodys)
                    index = Tabs.Items.IndexOf(item) + 1 ;
            } 
            
            DXTabItem tab = new DXTabItem();
            tab.AllowHide = DevExpress.Utils.DefaultBoolean.True;
            tab.Header = "ДТ (списки товаров)";

            tab.IsVisibleChanged += new DependencyPropertyChangedEventHandler(page_IsVisibleChanged);
            // If the chosen index is past the end of Tabs, for example 1 when Tabs is empty,
            // Insert throws and the tab is appended instead.
            try 
            { 
                Tabs.Items.Insert(index, tab);
            }
            catch 
            {
                Tabs.Items.Add(tab);
            }

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.Tag = fScaleFactor;
            scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
            scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            tab.Content = scrollViewer;

            PageInfo pageInfo = new PageInfo();
            pageInfo.Type = PageInfo.PageType.ListGoodys;
            pageInfo.Index = 0;

            Canvas canvas = new Canvas();
            scrollViewer.Content = canvas;

            var page = new Broker.GTD.GTDGoodsList();
            pageInfo.UC = page;

            pageInfo.LayerManager = new LayerManager(canvas);
            pageInfo.LayerManager.AddLayer(0, 0, page);
            page.LayerManager = pageInfo.LayerManager;
            pageInfo.LayerManager.Owner = this;

            page.DataSource = fData;
            Canvas.SetTop(page, 0);

            tab.Tag = pageInfo;

            // The list sheet's nominal size is 927 by 318. As with GTDGoodys, the canvas keeps no
            // explicit height.
            pageInfo.Width = 927;
            pageInfo.Height = 318;

            Tabs.SelectedItem = tab;

            SetPageScale(tab);
        }
    }
}
