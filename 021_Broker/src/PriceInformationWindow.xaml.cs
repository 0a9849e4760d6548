/*
 * Shows price information with one tab per pricing group plus a final tab whose grid lists
 * UslPriceList. A single grid, built in code with read-only columns, is shared by all group tabs.
 * Each time a group tab is chosen, SetFilter removes the grid from every group tab, filters it to
 * that group's ID and places it in the chosen tab. The constructor builds the columns, adds the
 * group tabs in front of the last tab, and selects the tab for groupID or else the first tab. It
 * subscribes to selection changes only after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using CommonLib;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Core;

namespace Broker
{
    public partial class PriceInformationWindow : Window
    {
        PriceInformaion fPriceInfo;
        /// <summary>
        /// One grid instance moves between group tabs. A WPF element can have only one parent, so
        /// SetFilter clears it from every tab before assigning it.
        /// </summary>
        GridControl fPriceGrid;
        TableView fPriceView;
        public PriceInformationWindow(PriceInformaion priceInfo, int groupID)
        {
            InitializeComponent();
            fPriceInfo = priceInfo;
            gridUslPrice.ItemsSource = fPriceInfo.UslPriceList;

            fPriceGrid = new DevExpress.Xpf.Grid.GridControl();

            GridColumn clm;
            // All columns built here are read-only. Text columns wrap; numeric columns use fixed
            // widths and a decimal display format.
            clm = CreateColumn("clmDescription", "Description", "Наименование и описание товара", 300, true, true);
            clm.AutoFilterCondition = AutoFilterCondition.Contains;
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmBrand", "Brand", "Бренд", 140, true, true);
            clm.AutoFilterCondition = AutoFilterCondition.Contains;
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmDate", "Date", "Дата\r\nвыпуска\r\nтовара", 72, false, true);
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmMainEdIzm", "MainEdIzm", "Осн.\r\nед. изм.", 67, true, true);
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmCountGoodyDEI", "CountGoodyDEI", "Кол-во\r\nтоваров\r\nв ДЕИ", 70, false, true);
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmDEI", "DEI", "ДЕИ", 60, false, true);
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmWeightBrutto", "WeightBrutto", "Вес\r\nбрутто", 70, false, true);
            // This replaces any edit settings from CreateColumn. That does no harm here, because
            // these columns were created without wrapping.
            clm.EditSettings = new TextEditSettings();
            ((TextEditSettings)clm.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmWeightNetto", "WeightNetto", "Вес\r\nнетто", 70, false, true);
            clm.EditSettings = new TextEditSettings();
            ((TextEditSettings)clm.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmTotalCost", "TotalCost", "Общая\r\nтам. ст-ть,\r\n$", 83, false, true);
            clm.EditSettings = new TextEditSettings();
            ((TextEditSettings)clm.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmCustomsCostsDEI", "CustomsCostsDEI", "Там. ст-ть\r\nза 1 ДЕИ,\r\n$", 83, false, true);
            clm.EditSettings = new TextEditSettings();
            ((TextEditSettings)clm.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmCustomsCostsKG", "CustomsCostsKG", "Там. ст-ть\r\nза 1 кг,\r\n$", 82, false, true);
            clm.EditSettings = new TextEditSettings();
            ((TextEditSettings)clm.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(clm);

            clm = CreateColumn("clmCustomsCostsHT", "CustomsCostsHT", "Там. ст-ть\r\nза 1 шт,\r\n$", 82, false, true);
            clm.EditSettings = new TextEditSettings();
            ((TextEditSettings)clm.EditSettings).DisplayFormat = "0.##";
            fPriceGrid.Columns.Add(clm);

            // The manufacturer and trademark columns are added only when
            // AppData.CurrentPriceVersion exceeds 2.
            if (AppData.CurrentPriceVersion > 2)
            {
                clm = CreateColumn("clmIzgotovitel", "Izgotovitel", "Изготовитель", 150, true, true);
                clm.AutoFilterCondition = AutoFilterCondition.Contains;
                fPriceGrid.Columns.Add(clm);

                clm = CreateColumn("clmTovarZnak", "TovarZnak", "Товарный знак", 150, true, true);
                clm.AutoFilterCondition = AutoFilterCondition.Contains;
                fPriceGrid.Columns.Add(clm);
            }

            fPriceView = new DevExpress.Xpf.Grid.TableView();
            fPriceGrid.View = fPriceView;
            fPriceView.ShowGroupPanel = false;
            fPriceView.ShowAutoFilterRow = true;
            fPriceView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            // A NaN size with Stretch alignment lets the grid size itself to fill whichever tab
            // holds it.
            fPriceGrid.Width = double.NaN;
            fPriceGrid.Height = double.NaN;
            fPriceGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            fPriceGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // The data source is set once and covers every group. Each tab shows only its own rows
            // through FilterString.
            fPriceGrid.ItemsSource = fPriceInfo.PriceList;
            CreateTabs(priceInfo);
            // CreateTabs inserts at index 0, so the last tab stays the one for UslPriceList. It is
            // hidden when that list is empty.
            if (priceInfo.UslPriceList.Count == 0)
                ((DXTabItem)Tabs.Items[Tabs.Items.Count - 1]).Visibility = Visibility.Collapsed;
            bool bFound = false;

            foreach (DXTabItem tab in Tabs.Items)
                if (tab.Name != "tabUslPrice" && ((sprPricingGroupsRec)tab.Tag).ID == groupID)
                {
                    bFound = true;
                    Tabs.SelectedItem = tab;
                    SetFilter(tab);
                    break;
                }
            // With no tab matching groupID, the first tab (the last group inserted) is selected
            // and filtered here directly, since the handler is attached only afterwards.
            if (!bFound)
            {
                Tabs.SelectedIndex = 0;
                // Index 0 is a group tab only when some group exists. Otherwise it is the UslPrice
                // tab, which has no group to filter by.
                if (Tabs.Items.Count > 1)
                    SetFilter((DXTabItem)Tabs.Items[0]);
            }
            Tabs.SelectionChanged += Tabs_SelectionChanged;
            
        }

        private void Tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            if (Tabs.SelectedItem != null)
                if (Tabs.SelectedIndex != Tabs.Items.Count - 1)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        SetFilter((DXTabItem)Tabs.SelectedItem);
                    }
                    finally
                    {
                        // Runs in finally, so the cursor is restored even when SetFilter throws.
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                }
        }

        private GridColumn CreateColumn(string name, string fieldName, string header, double width, bool wraping, bool readOnly)
        {
            GridColumn clm = new GridColumn();
            clm.Name = name;
            clm.FieldName = fieldName;
            System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
            // The header text block is 20 units narrower than the column. For example, a 300 wide
            // column gets a 280 wide centred header.
            tb.Width = width - (22-2);
            tb.TextAlignment = System.Windows.TextAlignment.Center;
            tb.Text = header;
            clm.Header = tb;
            clm.Width = width;
            if (wraping)
            {
                clm.EditSettings = new TextEditSettings();
                ((TextEditSettings)clm.EditSettings).TextWrapping = System.Windows.TextWrapping.Wrap;
            }
            clm.ReadOnly = readOnly;
            return clm;
        }

        private void CreateTabs(PriceInformaion priceInfo)
        {
            foreach (sprPricingGroupsRec pgUrn in priceInfo.Groups)
            {
                DXTabItem tab = new DXTabItem();
                tab.Header = pgUrn.Name;
                tab.Tag = pgUrn;
                // Inserting at index 0 reverses the group order. For example, groups A, B, C
                // become tabs C, B, A, followed by the last tab.
                Tabs.Items.Insert(0, tab);
            }
        }

        private void SetFilter(DXTabItem tab)
        {
            sprPricingGroupsRec pgUrn = (sprPricingGroupsRec)tab.Tag;
            // Clears every tab except the last so the shared grid has no parent before it is
            // placed in the chosen tab.
            for (int i = 0; i < Tabs.Items.Count - 1; i++)
                ((DXTabItem)Tabs.Items[i]).Content = null;
            // Builds a grid criteria string. A group with ID 5, for example, yields "Group=5",
            // which shows only rows whose Group field equals 5.
            fPriceGrid.FilterString = String.Format("Group={0}", pgUrn.ID);
            tab.Content = fPriceGrid;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
