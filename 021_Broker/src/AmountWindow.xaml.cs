/*
 * Shows, for one goods item of the declaration in DataSource, the total quantity per unit of
 * measure, and keeps that list in step with the owner window's tabs. Init, which needs Owner and
 * DataSource set first, hooks the owner's tab control and finds the goods page's GTDGoods control.
 * After that, a tab switch or a change of GoodyIndex calls RefreshContent with a zero-based goods
 * index. RefreshContent clears and refills the one binding list the grid shows. Window_Unloaded
 * detaches both handlers again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для AmountWindow.xaml
    /// </summary>
    public partial class AmountWindow : Window
    {
        /// <summary>
        /// Created once in the constructor and bound to the grid, then cleared and refilled by
        /// RefreshContent, so the grid's ItemsSource is never reset.
        /// </summary>
        private BindingList<AmountModel> fAmounts;
        /// <summary>
        /// Kept so that its GoodyIndex handler can be detached by a later Init or on unload.
        /// </summary>
        private GTD.GTDGoods fGoods;
        /// <summary>
        /// The owner's tab control, kept so that its SelectionChanged handler can be detached
        /// later.
        /// </summary>
        private DevExpress.Xpf.Core.DXTabControl fTabs;

        public AmountWindow()
        {
            this.InitializeComponent();
            fAmounts = new BindingList<AmountModel>();
            grid.ItemsSource = fAmounts;
        }

        public BrokerDataClasses.GTD DataSource { get; set; }

        public void Init()
        {
            // Detaching first means that calling Init again does not add a second handler, which
            // would refresh the list twice.
            if (fGoods != null) fGoods.PropertyChanged -= GoodsPropertyChanged;
            if (fTabs != null)
                fTabs.SelectionChanged -= TabsSelectionChanged;

            if (Owner != null)
            {
                var parentWindow = Owner as MainWindow;
                var tab = parentWindow.Tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;
                DevExpress.Xpf.Core.DXTabItem tabGoodys = null;

                // The tab's Tag holds the PageInfo that says which kind of page is active.
                var type = 
                    (tab.Tag as MainWindow.PageInfo).Type;

                fTabs = parentWindow.Tabs;
                fTabs.SelectionChanged += TabsSelectionChanged;

                // If the goods page is the active tab it is used; otherwise the first tab whose
                // PageInfo is the goods type is taken.
                if (type == MainWindow.PageInfo.PageType.GTDGoodys)
                    tabGoodys = tab;
                else
                {
                    foreach (DevExpress.Xpf.Core.DXTabItem item in parentWindow.Tabs.Items)
                    {
                        if (item.Tag is MainWindow.PageInfo && (item.Tag as MainWindow.PageInfo).Type == MainWindow.PageInfo.PageType.GTDGoodys)
                        {
                            tabGoodys = item;
                            break;
                        }
                    }
                }

                if (tabGoodys != null)
                {
                    // The goods control sits in a Canvas inside the tab's ScrollViewer; the first
                    // GTDGoods child is used.
                    var scrollViewer = tabGoodys.Content as ScrollViewer;
                    var canvas = scrollViewer.Content as Canvas;

                    foreach (UIElement item in canvas.Children)
                    {
                        if (item is Broker.GTD.GTDGoods)
                        {
                            fGoods = item as Broker.GTD.GTDGoods;
                            break;
                        }
                    }
                }

                if (fGoods != null) fGoods.PropertyChanged += GoodsPropertyChanged;


                // The main page shows goods index 0; the goods page uses the one-based GoodyIndex
                // minus one, so goods 3 gives index 2. Any other page type leaves the list
                // unchanged.
                if (type == MainWindow.PageInfo.PageType.GTDMain)
                {
                    RefreshContent(0);
                }
                else if (type == MainWindow.PageInfo.PageType.GTDGoodys && fGoods != null)
                    RefreshContent(fGoods.GoodyIndex - 1);
            }
        }

        /// <summary>
        /// Only a GoodyIndex change refreshes the list; other property changes are ignored.
        /// </summary>
        private void GoodsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GoodyIndex")
                RefreshContent((sender as Broker.GTD.GTDGoods).GoodyIndex - 1);
        }

        /// <summary>
        /// A selected tab that is missing or has no Tag closes the window. The main page shows
        /// index 0, and a goods page uses the first GTDGoods on that tab.
        /// </summary>
        void TabsSelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            var tabs = sender as DevExpress.Xpf.Core.DXTabControl;

            var selectedTab = tabs.SelectedItem as DevExpress.Xpf.Core.DXTabItem;

            if (selectedTab == null || selectedTab.Tag == null)
            {
                this.Close();
                return;
            }

            var type = (selectedTab.Tag as MainWindow.PageInfo).Type;

            if (type == MainWindow.PageInfo.PageType.GTDMain)
            {
                RefreshContent(0);
            }
            else if (type == MainWindow.PageInfo.PageType.GTDGoodys)
            {
                var scrollViewer = selectedTab.Content as ScrollViewer;
                var canvas = scrollViewer.Content as Canvas;
                foreach (UIElement item in canvas.Children)
                {
                    if (item is Broker.GTD.GTDGoods)
                    {
                        RefreshContent((item as Broker.GTD.GTDGoods).GoodyIndex - 1);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The default of -1 is mapped to 0, the first goods item.
        /// </summary>
        public void RefreshContent(int Index = -1)
        {
            if (Index == -1)
                Index = 0;

            fAmounts.Clear();

            var gtd = DataSource;
            // The declaration's document date selects which version of the units dictionary is
            // read.
            DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(gtd);

            var unitsDictionary = BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, 570, date) as BrokerDataClasses.Spr.sprUnits;

            // Rows with a unit code are grouped by that code and their quantities summed, with the
            // name taken from the dictionary. For example, rows of kg 2, kg 3 and pcs 5 give two
            // grid rows: kg 5 and pcs 5. The query runs when the foreach below walks it.
            var readySource = gtd.Goodys[Index].g31.GoodsGroupDescription.List
                    .Where(x => x.Unit != null && !string.IsNullOrEmpty(x.Unit.Code))
                    .GroupBy(x => x.Unit.Code)
                    .Select(group => new AmountModel
                    {
                        UnitName = unitsDictionary.GetUnitByCode(group.Key).Name,
                        Amount = group.Sum(item => item.Quantity)
                    });

            foreach (var item in readySource)
            {
                fAmounts.Add(item);
            }

            // Rows that have no unit, or a null code, are summed into one extra row.
            var withoutUnitName = gtd.Goodys[Index].g31.GoodsGroupDescription.List
                .Where(x => x.Unit == null || x.Unit.Code == null);

            // The extra row is added only when at least one such row exists.
            if (withoutUnitName.Count() > 0)
            {
                var amountUnknownUnit = new AmountModel
                {
                    UnitName = "Ед. изм. не указана",
                    Amount = withoutUnitName.Sum(item => item.Quantity)
                };

                fAmounts.Add(amountUnknownUnit);
            }

            // The title shows the item's GoodyNum, not the index used to look it up.
            this.Title = string.Format("Измерение товара №{0}", gtd.Goodys[Index].GoodyNum);
        }

        /// <summary>
        /// Detaching here stops the owner's controls from calling into this window after it is
        /// unloaded.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (fGoods != null) fGoods.PropertyChanged -= GoodsPropertyChanged;
            if (fTabs != null)
                fTabs.SelectionChanged -= TabsSelectionChanged;
        }
    }

    /// <summary>
    /// One grid row: a unit name and the quantity summed for that unit.
    /// </summary>
    public class AmountModel
    {
        public string UnitName { get; set; }

        public decimal Amount { get; set; }
    }
}
