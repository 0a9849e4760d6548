/*
 * Edits the list of DocG40 records held by a G40 data source, shown in a DevExpress grid with
 * detail editors beside it, and keeps at least one row present after binding and after delete-all.
 * Setting DataSource points the grid at the source's List and focuses the first row. The add,
 * delete, reorder, import, export and clipboard handlers then all work on that same List, so the
 * grid shows their changes. Several menu handlers copy or remove the selected records across other
 * goods of the parent GTD or KTS2, matching records field by field and wrapping each target list's
 * changes in BeginLoad/EndLoad. On unload, ClearEmpty is called on the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Data;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

using CommonControl;

using BrokerDataClasses;
using BrokerDataClasses.KTS;
using BrokerDataClasses.Service;

using Sector.Core;

namespace Broker.GTD
{
    using GTD = BrokerDataClasses.GTD;

    public partial class eG40 : UserControl
    {

        /// <summary>
        /// Registered with DataSourceChanged as its change callback, so every new value assigned
        /// through the property, by code or by binding, rebinds the grid.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource",
            typeof(G40),
            typeof(eG40),
            new PropertyMetadata(DataSourceChanged));

        public G40 DataSource
        {
            // The "as" cast returns null when the stored value is not a G40.
            get { return GetValue(DataSourceProperty) as G40; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Throws on null and on any value that is not a G40. Otherwise it binds the grid to the
        /// list, seeds an empty list with one new DocG40 owned by MainObject, and focuses the first
        /// row. For example, binding a source with 0 records leaves it with 1 record, and that
        /// record has focus.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eG40.DataSource не может быть null.");
            }

            var control = sender as eG40;
            if (e.NewValue is G40)
            {
                var dataSource = (G40)e.NewValue;
                control.grid.ItemsSource = dataSource.List;

                if (dataSource.List.Count == 0)
                {
                    var d = new DocG40(dataSource.MainObject);                    
                    dataSource.List.Add(d);
                }

                // After the seeding above, the list is non-empty here whenever the Add succeeded,
                // so row 0 exists to focus.
                if(dataSource.List.Any())
                {
                    control.view.FocusedRow = dataSource.List[0];
                }
            }
            else
            {
                throw new Exception("eG40.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Always returns eCountryTO, whichever row is focused.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eCountryTO;
            }
        }

        /// <summary>
        /// With NullValue set to DateTime.MinValue, clearing textBox2 or a date cell in clmDocDate
        /// writes DateTime.MinValue rather than null.
        /// </summary>
        public eG40()
        {
            InitializeComponent();
            textBox2.NullValue = DateTime.MinValue;
            var e = new DateEditSettings() { NullValue = DateTime.MinValue };
            clmDocDate.EditSettings = e;
        }

        /// <summary>
        /// Adds a new record with the same owner as the existing ones, focuses it in the grid, and
        /// then moves keyboard focus to textBox10 within this control's focus scope.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var doc = new DocG40(DataSource.MainObject);                       
            DataSource.List.Add(doc);
            view.FocusedRow = doc;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), textBox10);
        }

        /// <summary>
        /// Removes the focused record only after a Yes answer. If no row is focused, or the focused
        /// row is not a DocG40, it shows a message and returns. Unlike delete-all, this can leave
        /// the list empty.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var doc = this.grid.GetFocusedRow() as DocG40;
            if (doc == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                this.DataSource.List.Remove(doc);
            }
        }

        /// <summary>
        /// Reads Tag as a LayerManager, steps back from the layer at this control's Z index, and
        /// clears LastLayerTypeName. textBox10_KeyDown also calls it with null arguments, so it
        /// must not use sender or e.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// On Enter, the binding of the sender is refreshed before focus moves, so the typed value
        /// is pushed to the record first.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Broker.Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Works like ClassKeyUp, but on KeyDown. When textBox10 is empty, Enter first leaves the
        /// layer through button1_Click, then still refreshes and moves focus. Setting Handled keeps
        /// Enter from being processed further.
        /// </summary>
        private void textBox10_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (string.IsNullOrEmpty(this.textBox10.Text))
                {
                    button1_Click(null, null);
                }

                Broker.Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                e.Handled = true;
            }
        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {

        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the Dic570 References dictionary, dated by the document date, against the focused
        /// row. Focus then returns to eCountryTO. Nothing happens when no row is focused.
        /// </summary>
        private void linkCustoms_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
            {
            var docDate = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(RefBookTypes.References, RefBookList.Dic570, docDate).Exec(grid.View.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCountryTO);
            }
        }

        /// <summary>
        /// Same pattern with dictionary Dic33, returning focus to eCodeDoc.
        /// </summary>
        private void linkCodeDoc_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
            {
                var docDate = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(RefBookList.Dic33, docDate).Exec(grid.View.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeDoc);
            }
        }

        /// <summary>
        /// Acts only when the list has records. After a Yes answer it clears the list, adds one
        /// blank record and focuses it, which keeps the same at-least-one-row rule as
        /// DataSourceChanged.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var doc = this.grid.GetFocusedRow() as DocG40;
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new DocG40(DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// Fills the unbound NumRow column from the grid's row handle for the list index plus one.
        /// The number therefore follows the displayed order, not the list order: a record at list
        /// index 3 that is shown first displays 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                if (e.IsGetData)
                {
                    e.Value = this.grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
                }
            }

        }

        /// <summary>
        /// ClearEmpty runs on the source each time the control is unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataSource.ClearEmpty();

        }

        /// <summary>
        /// Lowers IsLoaded while the import dialog adds to List, restores it afterwards, and then
        /// calls ReCalcStringValue once over the result.
        /// </summary>
        private void bImport_Click(object sender, RoutedEventArgs e)
        {

            DataSource.IsLoaded = false;
            ExcelImportDlg.ShowExcelImportDialog(DataSource.List, DataSource.MainObject, null, false);
            DataSource.IsLoaded = true;
            DataSource.ReCalcStringValue();
        }

        /// <summary>
        /// Collapsing the expander sets gridMain to a fixed height of 321.
        /// </summary>
        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            gridMain.Height = 321;
        }

        /// <summary>
        /// Expanding the expander sets gridMain to a fixed height of 463.
        /// </summary>
        private void expander1_Expanded_1(object sender, RoutedEventArgs e)
        {
            gridMain.Height = 463;
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instruction for this source under the key "g40".
            Helper.OpenInstruction(DataSource, "g40");
        }

        private void menu_Loaded(object sender, RoutedEventArgs e)
        {
            // Paste is enabled whenever the shared buffer is non-null at the moment the menu
            // loads. itemPaste_Click still checks the buffer's type before using it.
            itemPaste.IsEnabled = AppData.Buffer != null;
        }

        /// <summary>
        /// Stores new DocG40 objects with a null owner, each filled from a selected row by Assign,
        /// in AppData.Buffer. The buffer holds these new objects, not the grid's row objects.
        /// </summary>
        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows != null)
            {
                var col = new List<object>();
                foreach (object o in this.view.SelectedRows)
                {
                    var s = new DocG40(null);
                    s.Assign(o);
                    col.Add(s);
                }
                AppData.Buffer = col;
            }
        }

        /// <summary>
        /// Requires the owner's own MainObject to be a GTD. After a Yes answer, the current
        /// selection is copied to a list, and each selected DocG40 is cloned onto every goods item
        /// in GTD.Goodys. A clone is added only when no record in that target's list matches it on
        /// all 12 compared fields.
        /// </summary>
        private void itemCopy_all_Click(object sender, RoutedEventArgs e)
        {
            if ((this.view.SelectedRows != null || this.DataSource.MainObject is GTDGoody) && this.DataSource.MainObject.MainObject is GTD)
            {
                var res = MessageBox.Show("Копировать выбранные документы  на все дополнительные наименования?", "Продолжить?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
                List<object> sr = this.view.SelectedRows.ToList();
                ((DataSource.MainObject.MainObject as GTD).Goodys).ToList().ForEach(s =>
                {
                    // EndLoad sits in finally, so each target's BeginLoad is closed even if Assign
                    // or Add throws.
                    s.g40.BeginLoad();
                    try
                    {
                        foreach (var item in sr.Where(obj => obj is DocG40))
                        {
                            var subItem = new DocG40(s);
                            subItem.Assign(item);
                            // The match runs against the target list as it grows. If the target
                            // already holds a record with equal values in all 12 fields, it is
                            // skipped; one that differs only in DocName is added. Two identical
                            // selected records add only one copy.
                            if (!s.g40.List.Any(d2 => (subItem.CodeCustom == d2.CodeCustom && subItem.DocDate == d2.DocDate &&
                            subItem.DocNumber == d2.DocNumber &&
                            subItem.GoodNumber == d2.GoodNumber &&
                            subItem.CountryCustom == d2.CountryCustom &&
                            subItem.DocCode == d2.DocCode &&
                            subItem.DopSostav == d2.DopSostav &&
                            subItem.DocName == d2.DocName &&
                            subItem.CustomsCost == d2.CustomsCost &&
                            subItem.NetWeight == d2.NetWeight &&
                            subItem.NetWeightQuantity == d2.NetWeightQuantity &&
                            subItem.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity))))
                            {
                                s.g40.List.Add(subItem);
                            }
                        }
                    }
                    finally
                    {
                        s.g40.EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// Accepts only a buffer that is an IList&lt;object&gt;. Each DocG40 in it is cloned under
        /// the current owner and appended, and other objects are ignored. There is no duplicate
        /// check, so pasting twice adds the records twice.
        /// </summary>
        private void itemPaste_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Buffer is IList<object>)
            {
                foreach (var obj in (IList<object>)AppData.Buffer)
                {
                    if (obj is DocG40)
                    {
                        var doc = new DocG40(this.DataSource.MainObject);
                        doc.Assign(obj);
                        DataSource.List.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Targets every goods item in Goodys plus ListGoodys of the parent GTD, skipping either
        /// collection when it is null. For each selected DocG40, the first record in each target
        /// that matches on the same 12 fields is removed. Because only the first match is removed,
        /// a target holding two identical copies keeps one.
        /// </summary>
        private void delItemsAlll_Click(object sender, RoutedEventArgs e)
        {
            if ((this.view.SelectedRows != null || this.DataSource.MainObject is GTDGoody) && this.DataSource.MainObject.MainObject is GTD)
            {
                var res = MessageBox.Show("Удалить выбранные документы со всех дополнительных наименований?", "Продолжить?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
                List<object> sr = this.view.SelectedRows.ToList();
                var totgoodys = new List<GTDGoody>();
                var goodys = (this.DataSource.MainObject.MainObject as GTD).Goodys;
                if (goodys != null)
                {
                    totgoodys.AddRange(goodys);
                }
                var listgoodys = (this.DataSource.MainObject.MainObject as GTD).ListGoodys;
                if (listgoodys != null)
                {
                    totgoodys.AddRange(listgoodys);
                }

                totgoodys.ForEach(s =>
                {
                    s.g40.BeginLoad();
                    try
                    {
                        foreach (var item in sr.Where(obj => obj is DocG40))
                        {

                            // subItem is only a clone used for the field comparison; it is never
                            // added to any list.
                            var subItem = new DocG40(this.DataSource.MainObject);
                            subItem.Assign(item);
                            var mSubItem = s.g40.List.FirstOrDefault(d2 => (subItem.CodeCustom == d2.CodeCustom && subItem.DocDate == d2.DocDate &&
                                subItem.DocNumber == d2.DocNumber &&
                                subItem.GoodNumber == d2.GoodNumber &&
                                subItem.CountryCustom == d2.CountryCustom &&
                                subItem.DocCode == d2.DocCode &&
                                subItem.DopSostav == d2.DopSostav &&
                                subItem.DocName == d2.DocName &&
                                subItem.CustomsCost == d2.CustomsCost &&
                                subItem.NetWeight == d2.NetWeight &&
                                subItem.NetWeightQuantity == d2.NetWeightQuantity &&
                                subItem.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity)));
                            if (mSubItem != null)
                            {
                                s.g40.List.Remove(mSubItem);
                            }
                        }
                    }
                    finally
                    {
                        s.g40.EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// Acts only when the owner is a GTDGoody. The target collection is ListGoodys of a parent
        /// GTD, or of a parent KTS2; any other parent throws, and that happens before the
        /// confirmation prompt. Targets are the list goods whose TotalGoodyID equals this goods
        /// item's ID.
        /// </summary>
        private void itemCopyonetoall_Click(object sender, RoutedEventArgs e)
        {
            if ((this.view.SelectedRows != null || this.DataSource.MainObject is GTDGoody))
            {

                if (!(DataSource.MainObject is GTDGoody))
                {
                    return;
                }
                var oGoody = DataSource.MainObject as GTDGoody;
               
                var pGTD = oGoody.MainObject as GTD;
                IEnumerable<GTDGoody> coll;
                if (pGTD == null)
                {
                   var pKTS2 = oGoody.MainObject as KTS2;
                    if (pKTS2 == null)
                        throw new Exception("Не удалось скопировать. EG40_.itemCopyonetoall_Click()");
                    coll = pKTS2.ListGoodys.Cast<GTDGoody>().ToList();
                }
                else
                {
                    coll = pGTD.ListGoodys.ToList();
                }

                var res = MessageBox.Show("Копировать выбранные документы  на списочные товары?", "Продолжить?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }


                List<object> sr = this.view.SelectedRows.ToList();

                // This filter is lazy and is evaluated when the foreach below runs.
                var sListGood = coll.Where(s => (s.TotalGoodyID == oGoody.ID));

                foreach (var goody in sListGood)
                {

                    // The records missing from a target are collected with ToList before any Add.
                    // Two identical selected records are therefore both copied when the target has
                    // neither.
                    sr.Cast<DocG40>().Where(s => !goody.g40.List.Any(d2 => (s.CodeCustom == d2.CodeCustom && s.DocDate == d2.DocDate &&
                            s.DocNumber == d2.DocNumber &&
                            s.GoodNumber == d2.GoodNumber &&
                            s.CountryCustom == d2.CountryCustom &&
                            s.DocCode == d2.DocCode &&
                            s.DopSostav == d2.DopSostav &&
                            s.DocName == d2.DocName &&
                            s.CustomsCost == d2.CustomsCost &&
                            s.NetWeight == d2.NetWeight &&
                            s.NetWeightQuantity == d2.NetWeightQuantity &&
                            s.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity)))).ToList()
                            .ForEach(s =>
                            {
                                var subItem = new DocG40(goody);
                                subItem.Assign(s);
                                goody.g40.List.Add(subItem);
                            });
                }
            }
        }

        /// <summary>
        /// Runs only when the owner is a GTDGoody with IsTotalGoody true; the null-conditional with
        /// "?? false" returns early for any other owner. It removes matching records from the list
        /// goods that point to this goods item, then removes the selected records from this goods
        /// item's own list.
        /// </summary>
        private void delItemsAllfromListGoodys_Click(object sender, RoutedEventArgs e)
        {
            if ((this.view.SelectedRows != null || this.DataSource.MainObject is GTDGoody) && this.DataSource.MainObject.MainObject is GTD)
            {
                if (!((DataSource.MainObject as GTDGoody)?.IsTotalGoody ?? false))
                    return;
                var res = MessageBox.Show("Удалить выбранные документы с товаров списка?", "Продолжить?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }

                List<object> sr = this.view.SelectedRows.ToList();
                // remlist gets each selected record once per target goods item. With 2 selected
                // records and 3 targets it holds 6 entries, and Distinct below reduces them to 2
                // removals.
                List<DocG40> remlist = new List<DocG40>();                


                var totgoodys = (this.DataSource.MainObject.MainObject as GTD).ListGoodys.Where(s => s.TotalGoodyID == (DataSource.MainObject as GTDGoody).ID);
                totgoodys.ToList().ForEach(s =>
                {
                    s.g40.BeginLoad();
                    try
                    {
                        foreach (var item in sr.Where(obj => obj is DocG40))
                        {
                            var subItem = new DocG40(this.DataSource.MainObject);
                            subItem.Assign(item);
                            var mSubItem = s.g40.List.FirstOrDefault(d2 => (subItem.CodeCustom == d2.CodeCustom && subItem.DocDate == d2.DocDate &&
                                subItem.DocNumber == d2.DocNumber &&
                                subItem.GoodNumber == d2.GoodNumber &&
                                subItem.CountryCustom == d2.CountryCustom &&
                                subItem.DocCode == d2.DocCode &&
                                subItem.DopSostav == d2.DopSostav &&
                                subItem.DocName == d2.DocName &&
                                subItem.CustomsCost == d2.CustomsCost &&
                                subItem.NetWeight == d2.NetWeight &&
                                subItem.NetWeightQuantity == d2.NetWeightQuantity &&
                                subItem.SupplementaryGoodsQuantity.Equals(d2.SupplementaryGoodsQuantity)));
                            if (mSubItem != null)
                            {
                                s.g40.List.Remove(mSubItem);
                            }
                            // Records are queued here only inside the target loop. With no target
                            // goods, remlist stays empty and this goods item's own list is left
                            // unchanged.
                            remlist.Add((DocG40)item);
                        }
                    }
                    finally
                    {
                        s.g40.EndLoad();
                    }
                });

                // Removal from the current list happens after all targets finish, outside any
                // BeginLoad/EndLoad pair.
                foreach (var s in remlist.Distinct())
                {
                    (DataSource.MainObject as GTDGoody).g40.List.Remove(s);
                }

                remlist.Clear();
            }
        }

        /// <summary>
        /// Uses the Classifiers variant of Dic570, unlike linkCustoms_Click, which uses References.
        /// Focus moves to textBox8 only when Exec returns true.
        /// </summary>
        private void linkCountry_Click(object sender, RoutedEventArgs e)
        {
            var doc = this.grid.GetFocusedRow() as DocG40;
            var docDate = GTDService.GetDocumentDate(DataSource);
            var r = AppData.Dictionarys.GetDictionary(RefBookTypes.Classifiers, RefBookList.Dic570, docDate).Exec(doc, null);
            if (r)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), textBox8);
            }
        }

        /// <summary>
        /// The default file name combines the current time down to milliseconds with the goods
        /// number; the number is empty when the owner is not a GTDGoody. Cancelling returns early,
        /// and the finally block restores the arrow cursor on cancel, on success and on an export
        /// failure.
        /// </summary>
        private void SaveGridToExl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var path = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = "*.xlsx|*.xlsx",
                    FileName = $"DT_{DateTime.Now.ToString("yyyyMMdd-HHmmssfff")} - гр 40 товара №{(DataSource?.MainObject as GTDGoody)?.GoodyNum}"
                };

                if (path.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }


                System.Windows.Input.Mouse.SetCursor(Cursors.Wait);
                view.ExportToXlsx(path.FileName);
            }
            finally
            {
                System.Windows.Input.Mouse.SetCursor(Cursors.Arrow);
            }

        }

        /// <summary>
        /// Swaps the focused record with the one before it; at index 0 nothing changes. For
        /// example, focus at index 2 moves the record to index 1, and the former index-1 record
        /// moves to 2. Because the same object is focused before and after the swap, FocusedRow is
        /// set to null first so the final assignment is a real change.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            var doc = this.grid.GetFocusedRow() as DocG40;
            if (doc == null)
            {
                return;
            }
            int i = DataSource.List.IndexOf(doc);
            if (i > 0)
            {
                DataSource.List[i] = DataSource.List[i - 1];
                DataSource.List[i - 1] = doc;
                view.ClearSelection();
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[i - 1];
            }
        }

        /// <summary>
        /// Mirrors bUp_Click in the other direction; the last record stays in place.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            var sbs = this.grid.GetFocusedRow() as DocG40;
            if (sbs == null)
            {
                return;
            }
            int i = DataSource.List.IndexOf(sbs);
            if (i < DataSource.List.Count - 1)
            {
                DataSource.List[i] = DataSource.List[i + 1];
                DataSource.List[i + 1] = sbs;
                view.ClearSelection();
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[i + 1];
            }
        }

    }
}
