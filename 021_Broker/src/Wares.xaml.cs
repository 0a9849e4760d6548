/*
 * Shows the goods of one declaration object in a grid, with each top-level goody as a row and,
 * outside selection mode, the list items that point to a total goody as numbered rows beneath it.
 * LoadData builds the WareData rows from the gtd object and is rerun after deletions, so the grid
 * always shows the current Goodys and ListGoodys. Rows are grouped by a text hash on screen and in
 * the Excel export, and the export copies the grid's grouped or flat state. The other handlers
 * copy rows to the clipboard, jump to the chosen goody's tab in the owning MainWindow, or delete
 * checked goods and then tidy that window's tabs and recalculation flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Broker.GTD;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using ClosedXML.Excel;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;

namespace Broker
{
    public partial class Wares : Window
    {
        /// <summary>
        /// needselect switches between two button panels and must reach SelectionMode before
        /// LoadData runs, because LoadData reads it to decide whether list items are added.
        /// </summary>
        public Wares(BrokerDataClasses.GTD data, bool needselect = false)
        {
            SelectionMode = needselect;
            InitializeComponent();
            if (needselect)
            {
                StackPanel_btn.Visibility = System.Windows.Visibility.Collapsed;
                StackPanel_btn_selection.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                StackPanel_btn.Visibility = System.Windows.Visibility.Visible;
                StackPanel_btn_selection.Visibility = System.Windows.Visibility.Collapsed;
            }
            // LoadData also stores data in gtd and loads sprunits, which every later handler
            // relies on, so it has to run before any button can be used.
            WareDatas = LoadData(data);
            // Grouping is disabled when the declaration itself is flagged IsListGoodys;
            // Hyperlink_Group_OnClick checks the same flag.
            TextBlock_grouping.IsEnabled = !data.IsListGoodys;
            grid.ItemsSource = WareDatas;
        }

        public bool SelectionMode { get; set; }

        /// <summary>
        /// The declaration being shown; deletions change its Goodys and ListGoodys in place.
        /// </summary>
        private BrokerDataClasses.GTD gtd;

        /// <summary>
        /// Unit reference data for the declaration's gA date, used to turn g41 unit codes into
        /// short names.
        /// </summary>
        private sprUnits sprunits;
        
        /// <summary>
        /// Walks Goodys in order and adds one row per goody, then adds that goody's list items
        /// right after it. For example, if Goodys[2] is a total goody with two list items, the rows
        /// are numbered "3", "3.1" and "3.2".
        /// </summary>
        private List<WareData> LoadData(BrokerDataClasses.GTD data)
        {
            gtd = data;
            // The dictionary is fetched for the declaration's gA.Date and cast to sprUnits.
            sprunits = (sprUnits)AppData.Dictionarys.GetDictionary(2, new object[] { gtd.gA.Date });
            var list = new List<WareData>();
            for (int i = 0; i < data.Goodys.Count; i++)
            {
                var g = new WareData();
                g.id = data.Goodys[i].ID;
                g.Index = data.Goodys[i].GoodyNum;
                // Num is the 1-based position in Goodys, so it is independent of GoodyNum, which
                // is kept in Index.
                g.Num = (i + 1).ToString();
                g.IsTotalGoody = data.Goodys[i].IsTotalGoody;
                g.IsListGoodys = data.Goodys[i].IsListGoodys;
                g.Code = data.Goodys[i].g33;
                g.Country = data.Goodys[i].g34.Code;
                g.Invoice = data.Goodys[i].g42.Count;
                // Goods with g42GratisDelivery set are shown struck through.
                g.Decor = data.Goodys[i].g42GratisDelivery
                    ? TextDecorations.Strikethrough
                    : null;
                g.MNR_g33 = data.Goodys[i].RestrictionSign_sum;
                g.G31_1_stringvalue = data.Goodys[i].g31.GoodsGroupDescription.StringValue;
                // The Any() guard is needed because Aggregate without a seed throws on an empty
                // sequence. Quantities are summed per unit short name and joined, so entries (5,
                // pcs), (3, pcs) and (2, kg) give "8 pcs, 2 kg".
                if (data.Goodys[i].g31.GoodsGroupDescription.List.Any())
                    g.CountGoody_g31 = data.Goodys[i].g31.GoodsGroupDescription.List.GroupBy(s => s.Unit.ShortName)
                                       .Select(s => string.Format("{0} {1}", s.Sum(d => d.Quantity),s.Key))
                                       .Aggregate((s, e) => s + ", " + e);
                var unit = this.sprunits.GetUnitByCode(data.Goodys[i].g41.Name.Code);
                // If the unit code is not in sprunits, the raw code with a prefix is shown instead
                // of a short name.
                string unitname = "код е.и. " + data.Goodys[i].g41.Name.Code;
                if (unit != null) unitname = unit.ShortName;
                if (!string.IsNullOrEmpty(data.Goodys[i].g41.CountValue_el))
                    g.CountGoody_g41 = data.Goodys[i].g41.CountValue_el + " " + unitname;

                g.Amount = data.Goodys[i].g45;
                g.WBrutto = data.Goodys[i].g35;
                g.WNetto  = data.Goodys[i].g38;
                // Select is called with country and code before UslPriceList is read. Only the
                // first entry supplies Constructed and EdIzm, and with an empty list they keep 0
                // and null.
                data.Goodys[i].PriceInformation.Select(data.Goodys[i].g34.Code, data.Goodys[i].g33);
                if(data.Goodys[i].PriceInformation.UslPriceList.Count>0)
                {
                    g.Constructed =
                        data.Goodys[i].PriceInformation.UslPriceList[0].Price;
                    g.EdIzm=data.Goodys[i].PriceInformation.UslPriceList[0].UnitCode;
                }
                g.TradeRemedyRatesExists = TradeRemedyRatesContext.Check(data.Goodys[i].g33);
                
                // Only top-level rows get a GroupHash, so list item rows keep null there.
                g.MakeGroupHash(data.Goodys[i]);
                list.Add(g);
                int j = 0;
                // List items are skipped in selection mode, so the selectable rows are top-level
                // goods only.
                if (data.Goodys[i].IsTotalGoody && !SelectionMode)
                    for (int k = 0; k < data.ListGoodys.Count; k++)
                    {
                        // Each goody's list items are found by a full scan of ListGoodys by
                        // TotalGoodyID, and j counts matches to build the "i.j" number.
                        if (data.ListGoodys[k].TotalGoodyID.Equals(data.Goodys[i].ID))
                        {
                            j++;
                            g = new WareData();
                            g.id = data.ListGoodys[k].ID;
                            // Index -1 marks a list item row; button1_Click returns on -1, so
                            // these rows cannot be opened.
                            g.Index = -1;
                            g.Num = string.Format("{0}.{1}", i + 1, j);
                            g.IsTotalGoody = data.ListGoodys[k].IsTotalGoody;
                            g.IsListGoodys = data.ListGoodys[k].IsListGoodys;
                            g.Code = data.ListGoodys[k].g33;
                            g.Country = data.ListGoodys[k].g34.Code;
                            g.Invoice = data.ListGoodys[k].g42.Count;
                            g.G31_1_stringvalue = data.ListGoodys[k].g31.GoodsGroupDescription.StringValue;
                            // Sub-items take their restriction sign from RestrictionSign_lorlavio,
                            // while top-level goods use RestrictionSign_sum.
                            g.MNR_g33 = data.ListGoodys[k].RestrictionSign_lorlavio;
                            if (data.ListGoodys[k].g31.GoodsGroupDescription.List.Any())
                                g.CountGoody_g31 = data.ListGoodys[k].g31.GoodsGroupDescription.List.GroupBy(s => s.Unit.ShortName)
                                              .Select(s => string.Format("{0} {1}", s.Sum(d => d.Quantity), s.Key))
                                              .Aggregate((s, e) => s + ", " + e);
                            unit = this.sprunits.GetUnitByCode(data.ListGoodys[k].g41.Name.Code);
                            unitname = "код е.и. " + data.ListGoodys[k].g41.Name.Code;
                            if (unit != null) unitname = unit.ShortName;
                            if (!string.IsNullOrEmpty(data.ListGoodys[k].g41.CountValue_el))
                                g.CountGoody_g41 = data.ListGoodys[k].g41.CountValue_el + " " + unitname;

                            g.Amount = data.ListGoodys[k].g45;
                            g.WBrutto = data.ListGoodys[k].g35;
                            g.WNetto = data.ListGoodys[k].g38;
                            data.ListGoodys[k].PriceInformation.Select(data.ListGoodys[k].g34.Code,
                                data.ListGoodys[k].g33);
                            if(data.ListGoodys[k].PriceInformation.UslPriceList.Count>0)
                            {
                                g.Constructed =
                                    data.ListGoodys[k].PriceInformation.UslPriceList[0].Price;
                                g.EdIzm=data.ListGoodys[k].PriceInformation.UslPriceList[0].UnitCode;
                            }
                            g.TradeRemedyRatesExists = TradeRemedyRatesContext.Check(data.ListGoodys[k].g33);
                            list.Add(g);
                        }
                    }
            }
            return list;
        }

        /// <summary>
        /// One grid row, built by LoadData from a goody or list item and read by the grid bindings,
        /// Print and the delete handler.
        /// </summary>
        public class WareData
        {
            /// <summary>
            /// ID of the source goody; the delete handler uses it to find the object to remove.
            /// </summary>
            public Guid id;

            /// <summary>
            /// Checkbox state set from the grid or by SelectAll_OnClick, and read when deleting.
            /// </summary>
            public bool IsSelected { get; set; }

            public string Num { get; set; }
            public string Code { get; set; }

            public string Country { get; set; }

            public decimal Invoice { get; set; }

            public string MNR_g33 { get; set; }

            public string G31_1_stringvalue { get; set; }

            public string CountGoody_g31 { get; set; }

            public string CountGoody_g41 { get; set; }

            public decimal Amount { get; set; }

            public double Constructed { get; set; }

            public string EdIzm { get; set; }

            /// <summary>
            /// GoodyNum for top-level goods, -1 for list items.
            /// </summary>
            public int Index { get; set; }

            public bool IsTotalGoody { get; set; }

            public bool IsListGoodys { get; set; }

            public decimal WBrutto { get; set; }
            public decimal WNetto { get; set; }

            public bool TradeRemedyRatesExists { get; set; }
            
            public TextDecorationCollection Decor { get; set; }
            //для формирования группы однотипных товаров
            public string GroupHash { get; set; }
            //заполняем группироваочный хеш, исключая данные по которым не будем группировать: нумерация, стоимости и веса
            public void MakeGroupHash(GTDGoody goody)
            {
                // Goods that give the same string share a group in the grid and in Print, which
                // also uses the string as a header. The IPO part is added only when a registry
                // number is present, and the restriction part only when RestrictionSign_sum is
                // non-empty.
                GroupHash = "гр33 (" + goody.g33 + " " + goody.g33_1_3 + " " + goody.TnvedDopCode + ") " +
                            (string.IsNullOrEmpty(goody.g31.GoodsGroupDescription.IPORegistryNumber)?"":("IPO-"+goody.g31.GoodsGroupDescription.IPORegistryNumber))+" " +
                            goody.g34.Code+" гр36(" + goody.g36.Tax.Code +" "+
                            goody.g36.Duty.Code +" "+goody.g36.Excise.Code+" "+goody.g36.NDS.Code+" ) "+
                            (goody.g47.IsCombineDutyAdvalor?"адвалорная ставка":"специфическая ставка") +" "+
                            (string.IsNullOrEmpty(goody.RestrictionSign_sum)?"":(" МНР("+goody.RestrictionSign_sum+")"));
            }
        }

        /// <summary>
        /// Bound to the grid and replaced, not edited, when data is reloaded.
        /// </summary>
        public List<WareData> WareDatas { get; set; }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Copies the selected rows if there are any; otherwise it copies the focused row,
            // unless the handle is int.MinValue, which is taken to mean no row is focused.
            if (view.SelectedRows.Count != 0)
            {
                view.CopySelectedRowsToClipboard();
                return;
            }
            if (view.FocusedRowHandle != int.MinValue)
                view.CopyRowsToClipboard(new[] { view.FocusedRowHandle });
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }

        private void Print()
        {
            // The default name carries a timestamp down to milliseconds, so repeated exports
            // suggest different file names.
            var dialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = "*.xlsx|*.xlsx",
                FileName = string.Format("DT_{0}", DateTime.Now.ToString("yyyyMMdd-HHmmssfff"))
            };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // The workbook is opened from the template and saved under the chosen name, so the
            // template file itself is not written.
            using (var excelWorkbook =
                new XLWorkbook(Core.FileUtils.GetPath() + "Templates\\listgoodys_print.xlsx"))
            {
                // Выбираем лист на котором будет происходить запись информации.
                var nwsh = excelWorkbook.Worksheet(1);
                // Row 1 gets the title and goods start at row 3. Each goody takes a data row and a
                // merged description row below a bold header row.
                int CurrentRow = 3;
                nwsh.Cell(1, 1).SetValue("СПИСОК ТОВАРОВ ДТ №" + gtd.gA.StringValue);
                bool color = false;
                // The export follows the on-screen grouping state, but it regroups WareDatas with
                // LINQ rather than reading the grid's groups.
                if (grid.IsGrouped)
                {
                    var d = WareDatas.GroupBy(s => s.GroupHash);
                    foreach (var g in d)
                    {
                        // A group with more than one row is printed as a list under one blue
                        // header. A single row gets a header naming its Num, and its header, data
                        // and description rows are shaded Bisque.
                        bool islist = g.Count() > 1;
                        string txt = islist?"Список товаров: "+g.Key:"Товар № "+g.First().Num + ": "+g.Key;
                        nwsh.Cell(CurrentRow, 1).SetValue(txt);
                        nwsh.Cell(CurrentRow, 1).Style.Font.Bold = true;
                        if (islist)
                            nwsh.Cell(CurrentRow, 1).Style.Fill.SetBackgroundColor(XLColor.FromArgb(153, 204, 255));
                        else
                            nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow + 2)).Style.Fill.SetBackgroundColor(XLColor.FromColor(System.Drawing.Color.Bisque));
                        nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow)).Merge();
                        CurrentRow++;
                        foreach (var w in g.OrderBy(s => s.Num))
                        {
                            if (islist)
                            {
                                // The data and description rows of each list member alternate
                                // LightBlue and Lavender. color is not reset between groups, so
                                // the alternation carries on across groups.
                                nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow + 1)).Style.Fill.SetBackgroundColor(color ? XLColor.FromColor(System.Drawing.Color.LightBlue) : XLColor.FromColor(System.Drawing.Color.Lavender));
                                color = !color;    
                            }
                            nwsh.Cell(CurrentRow, 1).SetValue(w.Num);
                            nwsh.Cell(CurrentRow, 2).SetValue(w.Code);
                            nwsh.Cell(CurrentRow, 3).SetValue(w.Country);
                            nwsh.Cell(CurrentRow, 4).SetValue(w.Invoice);
                            nwsh.Cell(CurrentRow, 5).SetValue(w.Amount);
                            nwsh.Cell(CurrentRow, 6).SetValue(w.MNR_g33);
                            nwsh.Cell(CurrentRow, 7).SetValue(w.CountGoody_g31 ?? "");
                            nwsh.Cell(CurrentRow, 8).SetValue(w.CountGoody_g41 ?? "");
                            nwsh.Cell(CurrentRow, 9).SetValue(w.WNetto);
                            nwsh.Cell(CurrentRow++, 10).SetValue(w.TradeRemedyRatesExists);
                            // The row height grows by 15 for every 130 characters of description.
                            // For example, 300 characters give 300/130 + 1 = 3, so the height is
                            // 45.
                            var count = w.G31_1_stringvalue.Length / 130 + 1;
                            nwsh.Cell(CurrentRow, 1).SetValue(w.G31_1_stringvalue);
                            nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow)).Merge();
                            nwsh.Row(CurrentRow).Height = count*15;
                            CurrentRow++;
                        }
                        // A merged empty row separates groups.
                        nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow)).Merge();
                        CurrentRow++;
                    }
                }
                else
                {
                    // Without grouping, every row is printed with its own Bisque header, using the
                    // same three-row layout followed by an empty separator row.
                    foreach (var w in WareDatas.OrderBy(s => s.Num))
                    {
                        string txt = "Товар № " + w.Num + ": " + w.GroupHash;
                        nwsh.Cell(CurrentRow, 1).SetValue(txt);
                        nwsh.Cell(CurrentRow, 1).Style.Font.Bold = true;
                        nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow + 2)).Style.Fill.SetBackgroundColor(XLColor.FromColor(System.Drawing.Color.Bisque));
                        nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow)).Merge();
                        CurrentRow++;
                        nwsh.Cell(CurrentRow, 1).SetValue(w.Num);
                        nwsh.Cell(CurrentRow, 2).SetValue(w.Code);
                        nwsh.Cell(CurrentRow, 3).SetValue(w.Country);
                        nwsh.Cell(CurrentRow, 4).SetValue(w.Invoice);
                        nwsh.Cell(CurrentRow, 5).SetValue(w.Amount);
                        nwsh.Cell(CurrentRow, 6).SetValue(w.MNR_g33);
                        nwsh.Cell(CurrentRow, 7).SetValue(w.CountGoody_g31 ?? "");
                        nwsh.Cell(CurrentRow, 8).SetValue(w.CountGoody_g41 ?? "");
                        nwsh.Cell(CurrentRow, 9).SetValue(w.WNetto);
                        nwsh.Cell(CurrentRow++, 10).SetValue(w.TradeRemedyRatesExists);
                        var count = w.G31_1_stringvalue.Length / 130 + 1;
                        nwsh.Cell(CurrentRow, 1).SetValue(w.G31_1_stringvalue);
                        nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow)).Merge();
                        nwsh.Row(CurrentRow).Height = count*15;
                        CurrentRow++;
                        nwsh.Range(string.Format("A{0}:J{1}", CurrentRow, CurrentRow)).Merge();
                        CurrentRow++;
                    }
                }
                // The file is saved before the using block disposes the workbook, and only then is
                // it opened with the system's associated program.
                excelWorkbook.SaveAs(dialog.FileName);
            }

            // Открываем созданный excel-файл
            Process.Start(dialog.FileName);
        }

        /// <summary>
        /// Set when goods are deleted and cleared if the user accepts the recalculation prompt.
        /// Otherwise Wares_OnClosed performs the recalculation toggle when the window closes.
        /// </summary>
        public bool needCalc47afterDel=false;

        /// <summary>
        /// Moves the owning MainWindow to the page for the first selected row and then closes this
        /// window. The window closes even if no matching tab is found.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (Owner == null) return;

            int goodyindex = -1;
            if (view.SelectedRows.Count > 0)
                goodyindex = ((WareData) view.SelectedRows[0]).Index;
            if (goodyindex == -1) return;
            bool found = false;
            MainWindow mainWindow = Owner as MainWindow;
            DXTabItem item = mainWindow.Tabs.SelectedItem as DXTabItem;
            // Index 1 is sent to the GTDMain page and any other index to the GTDGoodys page.
            MainWindow.PageInfo.PageType pageType = goodyindex == 1
                ? MainWindow.PageInfo.PageType.GTDMain
                : MainWindow.PageInfo.PageType.GTDGoodys;
            // The current tab is checked first; only if it does not match are all tabs searched,
            // and the first match is selected.
            if (((MainWindow.PageInfo) item.Tag).Type == pageType)
                found = true;
            else
                foreach (DXTabItem i in mainWindow.Tabs.Items)
                    if (((MainWindow.PageInfo) i.Tag).Type == pageType)
                    {
                        mainWindow.Tabs.SelectedItem = i;
                        found = true;
                        break;
                    }
            // Only for indexes above 1 is the goods control inside the tab's ScrollViewer and
            // Canvas told which goody to show, and only the first GTDGoods child found is set.
            if (found && goodyindex > 1)
            {
                found = false;
                System.Windows.Controls.ScrollViewer sc = ((DXTabItem) mainWindow.Tabs.SelectedItem).Content as System.Windows.Controls.ScrollViewer;
                System.Windows.Controls.Canvas can = sc.Content as System.Windows.Controls.Canvas;
                foreach (object o in can.Children)
                {
                    if (o as GTDGoods != null)
                    {
                        ((GTDGoods) o).GoodyIndex = goodyindex;
                        found = true;
                        break;
                    }
                }
            }
            this.Close();
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Selects every row and then copies the range from 0 to the last selected row.
            view.SelectAll();
            view.CopyRangeToClipboard(0, view.SelectedRows.Count() - 1);
        }

        /// <summary>
        /// Setting DialogResult ends a modal dialog with a true result; WPF only allows this when
        /// the window was opened with ShowDialog.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void SelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // WareData does not raise change notifications, so the source is detached and attached
            // again to make the grid show the new checkbox values.
            this.WareDatas.ForEach(s => s.IsSelected = true);
            grid.ItemsSource = null;
            grid.ItemsSource = this.WareDatas;
        }

        
        private void button_del_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs at least one checked row, and it is refused when every non-list row
            // is checked. That includes the case where there are no non-list rows at all, because
            // All is true on an empty sequence.
            if (!this.WareDatas.Any(s => s.IsSelected))
            {
                MessageBox.Show("Вначале отметьте те товары которые хотите удалить.", "Внимание",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (this.WareDatas.Where(s => !s.IsListGoodys).All(s => s.IsSelected))
            {
                MessageBox.Show("Нельзя удалять все товары.\n Должен остаться хотя бы один не списочный товар", "Внимание",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (MessageBox.Show("Удалить отмеченные товары?", "Внимание!", MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                // Set before any removal, so closing the window later still triggers the
                // recalculation toggle if the prompt below is declined.
                needCalc47afterDel = true;
                // First pass: each checked row that is not a total goody is removed from
                // ListGoodys or Goodys, depending on the goody's own flag.
                foreach (var data in this.WareDatas.Where(s => s.IsSelected && !s.IsTotalGoody).ToList())
                {
                    GTDGoody _g = data.IsListGoodys ? gtd.ListGoodys.FirstOrDefault(s => s.ID==data.id):gtd.Goodys.FirstOrDefault(s => s.ID == data.id);
                    if (_g != null)
                    {
                        if (_g.IsListGoodys)
                            gtd.ListGoodys.Remove(_g);
                        else
                            gtd.Goodys.Remove(_g);
                    }
                }
                // Second pass: each checked total goody is removed together with all list items
                // that point to it. ToList lets ListGoodys be changed while its matches are being
                // enumerated.
                foreach (var data in this.WareDatas.Where(s => s.IsSelected && s.IsTotalGoody).ToList())
                {
                    GTDGoody _g = gtd.Goodys.FirstOrDefault(s => s.ID == data.id);
                    if (_g != null)
                    {
                        foreach (var goody in gtd.ListGoodys.Where(s => s.TotalGoodyID == _g.ID).ToList())
                            gtd.ListGoodys.Remove(goody);
                        gtd.Goodys.Remove(_g);
                    }
                }
                // Third pass: any total goody left with no list items, checked or not, is removed
                // as long as more than one goody remains. For example, checking both list items of
                // total T removes them in the first pass and T here.
                foreach (var data in this.WareDatas.Where(s => s.IsTotalGoody).ToList())
                {
                    GTDGoody _g = gtd.Goodys.FirstOrDefault(s => s.ID == data.id);
                    if (_g != null && gtd.ListGoodys.All(s=>s.TotalGoodyID!=_g.ID) && gtd.Goodys.Count > 1)
                        gtd.Goodys.Remove(_g);

                }
                grid.ItemsSource = null;
                // The rows are rebuilt from the changed declaration, so Num values are recomputed
                // and list items of removed totals disappear.
                WareDatas = LoadData(gtd);
                grid.ItemsSource = WareDatas;
                Mouse.OverrideCursor = Cursors.Arrow;
                MainWindow mainWindow = Owner as MainWindow;
                // With no list items left, the ListGoodys tab is closed. isLock is set around the
                // removal and cleared in finally, so an exception does not leave it set.
                if (gtd.ListGoodys.Count == 0)
                {
                    DXTabItem i = null;
                    foreach (DXTabItem dx in mainWindow.Tabs.Items)
                        if (dx != null && dx.Tag is MainWindow.PageInfo &&
                            ((MainWindow.PageInfo) dx.Tag).Type == MainWindow.PageInfo.PageType.ListGoodys)
                        {
                            i = dx;
                            break;
                        }
                    if (i != null)
                    {
                        mainWindow.isLock = true;
                        try
                        {
                            mainWindow.Tabs.Items.Remove(i);
                        }
                        finally
                        {
                            mainWindow.isLock = false;
                        }
                    }
                }
                // With one goody left, the GTDGoodys tab is closed in the same guarded way.
                if (gtd.Goodys.Count == 1)
                {
                    DXTabItem i = null;
                    foreach (DXTabItem dx in mainWindow.Tabs.Items)
                        if (dx != null && dx.Tag is MainWindow.PageInfo &&
                            ((MainWindow.PageInfo) dx.Tag).Type == MainWindow.PageInfo.PageType.GTDGoodys)
                        {
                            i = dx;
                            break;
                        }
                    if (i != null)
                    {
                        mainWindow.isLock = true;
                        try
                        {
                            mainWindow.Tabs.Items.Remove(i);
                        }
                        finally
                        {
                            mainWindow.isLock = false;
                        }
                    }
                }
                // The main window is relinked and its button states refreshed only after the tabs
                // have been changed.
                mainWindow.ReLinkGTD();
                mainWindow.RefreshStateButtons();
                Mouse.OverrideCursor = Cursors.Arrow;
                if (gtd.AutoCalcG47 && MessageBox.Show("Пересчитать графу 47?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The flag is set to false and then back to true rather than simply left true.
                    // needCalc47afterDel is then cleared so that closing the window does not
                    // repeat this.
                    gtd.AutoCalcG47 = false;
                    gtd.AutoCalcG47 = true;
                    needCalc47afterDel = false;
                }
                                  
            }
        }

        private void Wares_OnClosed(object sender, EventArgs e)
        {
            // Runs the same false-then-true toggle on close, but only when a deletion happened,
            // its prompt was not accepted, and AutoCalcG47 is still on.
            if (needCalc47afterDel && gtd.AutoCalcG47)
            {
                
                    gtd.AutoCalcG47 = false;
                    gtd.AutoCalcG47 = true;

            }
        }

        /// <summary>
        /// Toggles grouping by GroupHash, expanding all groups when it is turned on. Print checks
        /// the same IsGrouped state.
        /// </summary>
        private void Hyperlink_Group_OnClick(object sender, RoutedEventArgs e)
        {
            if (gtd.IsListGoodys) return;
            if (!grid.IsGrouped)
            {
                grid.GroupBy("GroupHash");
                grid.ExpandAllGroups();
            }
            else grid.ClearGrouping();
        }
    }
}
