/*
 * Brings the user to the input that a goods number and a `Box` value point to, inside the
 * `GTDMain` and `GTDGoods` controls hosted in the main window's tabs. `Navigate` activates the
 * window, treats goods number 0 as 1, and picks a target with a switch on the box. Targets in a
 * goods entry come from `GetGTDMain` for goods 1 and from `GetGTDGoods` for any other number;
 * header targets always come from `GetGTDMain`. Both helpers select their tab and close every open
 * layer before returning the control. The target is then opened by one of that control's own
 * methods, or passed to `NavigateSimpleGraph` (scroll, focus, highlight) or `NavigateLayeredGraph`
 * (open a layer, then expand and highlight an element inside it).
 */
using System;
using BrokerDataClasses;
using DevExpress.Xpf.Core;
using Broker.GTD;
using System.Windows.Controls;
using System.Windows;

namespace Broker
{
    /// <summary>
    /// Implements `IBoxNavigator` by reaching through the main window's tab list, so it works only
    /// on the tabs and controls that `MainWindow` currently hosts.
    /// </summary>
    public class BoxNavigator : IBoxNavigator
    {
        /// <summary>
        /// Window whose `Tabs` are searched and switched by `GetGTDMain` and `GetGTDGoods`; it is
        /// set once in the constructor and never replaced.
        /// </summary>
        private readonly MainWindow _mainWindow;

        public BoxNavigator(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        /// <summary>
        /// Takes a function instead of an element because the element exists only after a layer has
        /// been opened. The caller's function opens the layer and returns an element from it, and
        /// this method runs it, then expands and highlights the result.
        /// </summary>
        private void NavigateLayeredGraph(Func<FrameworkElement> openGraphLogic, bool isHighlighting = true)
        {
            // A null function leaves the screen as it is, with no layer opened.
            if (openGraphLogic == null)
                return;
            // The function runs here, so the tab switch, closing of old layers and opening of the
            // new one all happen before the element is inspected.
            FrameworkElement element = openGraphLogic();
            // Only an `Expander` is expanded; any other element, or null when no matching layer
            // was found, skips this step.
            if (element is Expander expander)
                expander.IsExpanded = true;
            if (isHighlighting)
                WindowHelper.HighlightControl(element);
        }

        /// <summary>
        /// Used for elements that are already part of the tab's visual tree. It scrolls the element
        /// into view, gives it focus, and highlights either `highlightingControl` or, by default,
        /// the element's parent.
        /// </summary>
        private void NavigateSimpleGraph(FrameworkElement simpleGraph, FrameworkElement highlightingControl = null, bool isHighlighting = true)
        {
            // With no element there is nothing to scroll to, so the method returns and neither
            // focus nor highlight changes.
            if (simpleGraph == null)
                return;
            WindowHelper.BringIntoView(simpleGraph);
            simpleGraph?.Focus();
            // Every call from `Navigate` passes only the element. The parent is therefore the
            // highlighted control, and it is null when the parent is not a `FrameworkElement`.
            if (isHighlighting)
                WindowHelper.HighlightControl(highlightingControl ?? simpleGraph.Parent as FrameworkElement);
        }



        /// <summary>
        /// Entry point. Goods number 1 (or 0) addresses the goods part of `GTDMain`, and any other
        /// number addresses the shared `GTDGoods` tab with that index. A box value with no case,
        /// such as `Box.None`, only activates the window and changes nothing else.
        /// </summary>
        public void Navigate(int goodsNumber, Box box)
        {
            // Runs before the switch, so the window comes to the front even when the box matches
            // no case.
            _mainWindow.Activate();
            // Example: `Navigate(0, Box.G30)` continues as goods 1 and ends in
            // `GetGTDMain().eGoods1.Open31(0)`.
            if (goodsNumber == 0)
            {
                goodsNumber = 1;
            }
            switch (box)
            {
                // Boxes G1 to G29 ignore `goodsNumber` and always work on `GTDMain`. Each case
                // either scrolls to one named element or calls an `Open` method of the control.
                case Box.G1:
                    var gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.gA);
                    break;
                case Box.G2:
                    // `gtdMain` is the variable declared in the G1 case; C# switch sections share
                    // one scope, so later cases assign it again rather than redeclaring it.
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g1_1);
                    break;
                case Box.G3:
                    // Cases that call an `Open` method leave scrolling, focus and highlighting to
                    // that method; `NavigateSimpleGraph` is not used here.
                    GetGTDMain().Open2();
                    break;
                case Box.G4:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g3_1);
                    break;
                case Box.G5:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g4);
                    break;
                case Box.G6:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g5);
                    break;
                case Box.G7:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g6);
                    break;
                case Box.G8:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g7);
                    break;
                case Box.G9:
                    GetGTDMain().Open8();
                    break;
                case Box.G10:
                    GetGTDMain().Open9();
                    break;
                case Box.G11:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g11);
                    break;
                case Box.G12:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g12);
                    break;
                case Box.G13:
                    GetGTDMain().Open14();
                    break;
                case Box.G14:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g15);
                    break;
                case Box.G15:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g15a);
                    break;
                case Box.G16:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g16);
                    break;
                case Box.G17:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g17);
                    break;
                case Box.G18:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g17a);
                    break;
                case Box.G19:
                    GetGTDMain().Open18();
                    break;
                case Box.G20:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g19);
                    break;
                case Box.G21:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g20_2);
                    break;
                case Box.G22:
                    GetGTDMain().Open21();
                    break;
                case Box.G23:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g22_1);
                    break;
                case Box.G24:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g23);
                    break;
                case Box.G25:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g24_1);
                    break;
                case Box.G26:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g25);
                    break;
                case Box.G27:
                    gtdMain = GetGTDMain();
                    NavigateSimpleGraph(gtdMain.g26);
                    break;
                case Box.G28:
                    GetGTDMain().Open29();
                    break;
                case Box.G29:
                    GetGTDMain().Open30();
                    break;
                // From G30 on, the goods number picks the host. Example: goods 1 uses
                // `GetGTDMain().eGoods1`, while goods 3 uses `GetGTDGoods(3)`, which sets
                // `GoodyIndex` to 3 before `eGoods1.Open31(0)` runs.
                case Box.G30:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(0);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(0);
                    }
                    break;
                // Cases G30 to G41 differ only in the integer passed to `Open31`, which selects
                // what that method opens.
                case Box.G31:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(1);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(1);
                    }
                    break;
                case Box.G32:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(2);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(2);
                    }
                    break;
                case Box.G33:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(21);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(21);
                    }
                    break;
                case Box.G34:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(22);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(22);
                    }
                    break;
                case Box.G35:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(23);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(23);
                    }
                    break;
                case Box.G36:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(3);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(3);
                    }
                    break;
                case Box.G37:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(4);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(4);
                    }
                    break;
                case Box.G38:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(5);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(5);
                    }
                    break;
                case Box.G39:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(6);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(6);
                    }
                    break;
                case Box.G40:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(61);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(61);
                    }
                    break;
                case Box.G41:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open31(62);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open31(62);
                    }
                    break;
                // Boxes G42, G43 and G44 share one target: the `expander1` element of the `eG31`
                // layer.
                case Box.G42:
                case Box.G43:
                case Box.G44:
                    // The local functions are defined inside each branch, so the reused names
                    // `Navigate1` and `Navigate2` do not clash across cases.
                    if (goodsNumber == 1)
                    {
                        FrameworkElement Navigate1() {
                            GTDMain gtdMain = GetGTDMain();
                            // `Open31(0)` has to run before the lookup because
                            // `GetActiveLayerOfType` can only find the `eG31` layer once it is
                            // open. `GetGTDMain` has just closed all layers.
                            gtdMain.eGoods1.Open31(0);
                            // The null-conditional yields null when no `eG31` layer is active;
                            // `NavigateLayeredGraph` then expands nothing.
                            return gtdMain.GetActiveLayerOfType<eG31>()?.expander1;
                        };
                        NavigateLayeredGraph(Navigate1);
                    }
                    else
                    {
                        FrameworkElement Navigate2() {
                            // `GetGTDGoods` sets the goods index and closes layers before this
                            // call, so `Open31` opens the layer for the requested goods entry.
                            GTDGoods gtdGoods = GetGTDGoods(goodsNumber);
                            gtdGoods.eGoods1.Open31(0);
                            return gtdGoods.GetActiveLayerOfType<eG31>()?.expander1;
                        };
                        NavigateLayeredGraph(Navigate2);
                    }
                    break;
                // Same pattern as G42 to G44, but targets the `expander_CIM` element of the same
                // layer.
                case Box.G45:
                    if (goodsNumber == 1)
                    {
                        FrameworkElement Navigate1() {
                            GTDMain gtdMain = GetGTDMain();
                            gtdMain.eGoods1.Open31(0);
                            return gtdMain.GetActiveLayerOfType<eG31>()?.expander_CIM;
                        };
                        NavigateLayeredGraph(Navigate1);
                    }
                    else
                    {
                        FrameworkElement Navigate2() {
                            GTDGoods gtdGoods = GetGTDGoods(goodsNumber);
                            gtdGoods.eGoods1.Open31(0);
                            return gtdGoods.GetActiveLayerOfType<eG31>()?.expander_CIM;
                        };
                        NavigateLayeredGraph(Navigate2);
                    }
                    break;
                // G46 targets `expander5` of the same layer.
                case Box.G46:
                    if (goodsNumber == 1)
                    {
                        FrameworkElement Navigate1()
                        {
                            GTDMain gtdMain = GetGTDMain();
                            gtdMain.eGoods1.Open31(0);
                            return gtdMain.GetActiveLayerOfType<eG31>()?.expander5;
                        };
                        NavigateLayeredGraph(Navigate1);
                    }
                    else
                    {
                        FrameworkElement Navigate2()
                        {
                            GTDGoods gtdGoods = GetGTDGoods(goodsNumber);
                            gtdGoods.eGoods1.Open31(0);
                            return gtdGoods.GetActiveLayerOfType<eG31>()?.expander5;
                        };
                        NavigateLayeredGraph(Navigate2);
                    }
                    break;
                // G47 targets `expander13` of the same layer.
                case Box.G47:
                    if (goodsNumber == 1)
                    {
                        FrameworkElement Navigate1()
                        {
                            GTDMain gtdMain = GetGTDMain();
                            gtdMain.eGoods1.Open31(0);
                            return gtdMain.GetActiveLayerOfType<eG31>()?.expander13;
                        };
                        NavigateLayeredGraph(Navigate1);
                    }
                    else
                    {
                        FrameworkElement Navigate2()
                        {
                            GTDGoods gtdGoods = GetGTDGoods(goodsNumber);
                            gtdGoods.eGoods1.Open31(0);
                            return gtdGoods.GetActiveLayerOfType<eG31>()?.expander13;
                        };
                        NavigateLayeredGraph(Navigate2);
                    }
                    break;
                // G48 targets `expander3` of the same layer.
                case Box.G48:
                    if (goodsNumber == 1)
                    {
                        FrameworkElement Navigate1()
                        {
                            GTDMain gtdMain = GetGTDMain();
                            gtdMain.eGoods1.Open31(0);
                            return gtdMain.GetActiveLayerOfType<eG31>()?.expander3;
                        };
                        NavigateLayeredGraph(Navigate1);
                    }
                    else
                    {
                        FrameworkElement Navigate2()
                        {
                            GTDGoods gtdGoods = GetGTDGoods(goodsNumber);
                            gtdGoods.eGoods1.Open31(0);
                            return gtdGoods.GetActiveLayerOfType<eG31>()?.expander3;
                        };
                        NavigateLayeredGraph(Navigate2);
                    }
                    break;
                // G49 to G56 scroll to an element of the goods part itself, chosen from `GTDMain`
                // or `GTDGoods` in the same way as the `Open31` cases.
                case Box.G49:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g32_2);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g32_2);
                    }
                    break;
                case Box.G50:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g33_1);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g33_1);
                    }
                    break;
                case Box.G51:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g33_2);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g33_2);
                    }
                    break;
                case Box.G52:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.CB_g33_2_2);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.CB_g33_2_2);
                    }
                    break;
                case Box.G53:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g33_3);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g33_3);
                    }
                    break;
                case Box.G54:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g34);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g34);
                    }
                    break;
                case Box.G55:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g34b);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g34b);
                    }
                    break;
                case Box.G56:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g35);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g35);
                    }
                    break;
                // G57, G60 and G61 use an `Open` method of the goods part instead of scrolling to
                // an element.
                case Box.G57:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open36();
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open36();
                    }
                    break;
                case Box.G58:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g37_1);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g37_1);
                    }
                    break;
                case Box.G59:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g38);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g38);
                    }
                    break;
                case Box.G60:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open39();
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open39();
                    }
                    break;
                case Box.G61:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open40();
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).eGoods1.Open40();
                    }
                    break;
                case Box.G62:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g41_1);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g41_1);
                    }
                    break;
                case Box.G63:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g42);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g42);
                    }
                    break;
                // For goods other than 1, this case calls `OpenG43` on `GTDGoods` itself rather
                // than on its `eGoods1`, so the two branches reach different methods.
                case Box.G64:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open43();
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).OpenG43();
                    }
                    break;
                // Same split as G64: `eGoods1.Open44` for goods 1 and `GTDGoods.OpenG44`
                // otherwise.
                case Box.G65:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().eGoods1.Open44();
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).OpenG44();
                    }
                    break;
                case Box.G66:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g45);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g45);
                    }
                    break;
                case Box.G67:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.g46);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.g46);
                    }
                    break;
                // G66 to G68 use the same element-scrolling pattern as G49 to G56.
                case Box.G68:
                    if (goodsNumber == 1)
                    {
                        gtdMain = GetGTDMain();
                        NavigateSimpleGraph(gtdMain.eGoods1.eOriginalInvoiceCost);
                    }
                    else
                    {
                        NavigateSimpleGraph(GetGTDGoods(goodsNumber).eGoods1.eOriginalInvoiceCost);
                    }
                    break;
                // Calls the keyboard-focus handler directly with null sender and event arguments
                // instead of raising the event.
                case Box.G69:
                    if (goodsNumber == 1)
                    {
                        GetGTDMain().GridG47_GotKeyboardFocus(null, null);
                    }
                    else
                    {
                        GetGTDGoods(goodsNumber).GridG47_GotKeyboardFocus(null, null);
                    }
                    break;
                // G70 to G73 ignore `goodsNumber` and always work on `GTDMain`.
                case Box.G70:
                    GetGTDMain().Open48();
                    break;
                case Box.G71:
                    GetGTDMain().OpenB();
                    break;
                case Box.G72:
                    GetGTDMain().Open54();
                    break;
                // Calls the click handler directly with null sender and event arguments.
                case Box.G73:
                    GetGTDMain().linkG12_Click(null, null);
                    break;
            }
        }

        /// <summary>
        /// Returns the control of the first tab whose page type is `GTDMain`, after making that tab
        /// the selected one, or null when no such tab exists.
        /// </summary>
        private GTDMain GetGTDMain()
        {
            foreach (DXTabItem item in _mainWindow.Tabs.Items)
            {
                // `Tag` is cast with `as`, so each tab item is expected to carry a `PageInfo`.
                MainWindow.PageInfo pageInfo = item.Tag as MainWindow.PageInfo;
                if (pageInfo.Type == MainWindow.PageInfo.PageType.GTDMain)
                {
                    // The tab is selected before the control is used, so that a later scroll or
                    // highlight happens on the visible tab.
                    _mainWindow.Tabs.SelectedItem = item;
                    // This helper calls `DoEvents` between selecting the tab and using its
                    // control; `GetGTDGoods` does not.
                    _mainWindow.DoEvents();
                    GTDMain gtd = pageInfo.UC as GTDMain;
                    // Closing every layer here gives each navigation the same starting state, with
                    // no layers open. Callers then open at most the one layer they need.
                    gtd.LayerManager.CloseAll();
                    return gtd;
                }
            }
            // Reached only when no tab has the `GTDMain` page type.
            return null;
        }
        
        /// <summary>
        /// Uses the first tab of the goods page type as a single shared control for every goods
        /// number. It selects the tab, points the control at the requested goods, closes its layers
        /// and returns it.
        /// </summary>
        private GTDGoods GetGTDGoods(int goodsNumber)
        {
            foreach (DXTabItem item in _mainWindow.Tabs.Items)
            {
                MainWindow.PageInfo pageInfo = item.Tag as MainWindow.PageInfo;
                if (pageInfo.Type == MainWindow.PageInfo.PageType.GTDGoodys)
                {
                    _mainWindow.Tabs.SelectedItem = item;
                    GTDGoods gtdGoods = pageInfo.UC as GTDGoods;
                    // The index is set before `CloseAll` and before any caller opens a layer, so
                    // whatever is opened afterwards belongs to the requested goods. Example:
                    // `GetGTDGoods(5)` leaves `GoodyIndex` at 5.
                    gtdGoods.GoodyIndex = goodsNumber;
                    gtdGoods.LayerManager.CloseAll();
                    return gtdGoods;
                }
            }
            // Reached only when no tab has the goods page type.
            return null;
        }
    }
}
