/*
 * A grid editor for the list of G44_Data document rows held by a G44 DataSource. Assigning
 * DataSource binds the grid to that list, adds a row if the list is empty, and focuses the last
 * row. The add, delete, delete-all and move handlers keep the list from becoming empty and move
 * focus to a row again. Reference-book handlers open a dictionary against the focused row, mostly
 * dated by GTDService.GetDocumentDate. The context menu copies selected rows into AppData.Buffer
 * for pasting, or adds or removes matching rows across every goods item of the parent TD.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Sector.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker.Transit
{
    public partial class eG44
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// each assignment rebinds the grid.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Главный элемент для фокуса
        /// </summary>
        public UIElement DefaultElement
        {
            // Used by bAdd_Click as the element that gets keyboard focus after a new row is
            // appended.
            get { return ePresentedDocumentModeCode; }
        }

        /// <summary>
        /// Обработка нажатия клавиши
        /// </summary>
        /// <param name="sender">Объект который вызвал событие</param>
        /// <param name="e">Параметры события</param>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The editor's binding is refreshed before focus moves, so the typed value reaches
                // the row before focus leaves the editor.
                Utils.RefreshBinding(sender);
                (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;

                // On the last field, Enter on a logically empty row leaves the page the same way
                // as the exit button, which also drops a blank row.
                if (sender == ePresentingLackingDate)
                {
                    G44_Data rowData = RowData;
                    if (rowData != null && rowData.IsLogicalEmpty)
                    {
                        this.button1_Click(null, null);
                    }
                }
            }
            else if (e.Key == Key.F2)
            {
                // F2 opens the reference book that belongs to the editor raising the event:
                // document form code or customs code.
                if (sender == ePresentedDocumentModeCode)
                {
                    this.OpenDocumentCode();
                }
                else if (sender == eCustomsCode)
                {
                    this.linkCustomsCode_Click(sender, null);
                }
            }
        }

        static eG44()
        {
            // Each new DataSource value passes through DataSourceChanged, which also validates its
            // type.
            PropertyMetadata metaData = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G44), typeof(eG44), metaData);
        }

        /// <summary>
        /// DataSource изменено
        /// </summary>
        /// <param name="sender">Объект, на котором произошло событие</param>
        /// <param name="e">Параметры события</param>
        static private void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null and any type other than G44 are both rejected with an exception instead of
            // leaving the grid unbound.
            if (e.NewValue == null)
                throw new Exception("eG44_.DataSource не может быть null.");
            eG44 er = (eG44)sender;

            if (e.NewValue is G44)
            {
                G44 _eKTSDataSource = (G44)e.NewValue;
                // The grid shows the G44 list itself, so edits and row changes go straight into
                // the data object.
                er.grid.ItemsSource = _eKTSDataSource.List;

                // An empty list gets one new row owned by MainObject, so there is always a row to
                // edit.
                if (_eKTSDataSource.List.Count == 0)
                {
                    _eKTSDataSource.List.Add(new G44_Data(_eKTSDataSource.MainObject));
                }

                // Focus goes to the last row, for example index 2 when the list holds three rows.
                er.view.FocusedRow = _eKTSDataSource.List[_eKTSDataSource.List.Count - 1];
            }
            else throw new Exception("eG44_.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// свойство объекта
        /// </summary>
        public G44 DataSource
        {
            get { return (G44)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private G44_Data RowData
        {
            // Read by the Enter handler and by RemoveBlankRow.
            get { return (G44_Data)grid.GetFocusedRow(); }
        }

        /// <summary>
        /// Удалить пустую строку
        /// </summary>
        private void RemoveBlankRow()
        {
            G44_Data rowData = RowData;
            if (rowData != null)
            {
                // A row counts as blank only when code, name and number are all null or empty;
                // other fields are not checked.
                if (string.IsNullOrEmpty(rowData.DocumentCode) && string.IsNullOrEmpty(rowData.DocumentName) && string.IsNullOrEmpty(rowData.DocumentNum))
                {
                    this.DataSource.List.Remove(rowData);
                }
            }
        }

        //Обработка кнопки выхода из страницы
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder row is dropped before leaving, then the LayerManager kept in Tag
            // goes back from this control's z-index.
            this.RemoveBlankRow();
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        //добавляет запись
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is owned by the same MainObject as the rest, appended at the end,
            // focused, and the document-code editor receives focus.
            G44_Data rowData = new G44_Data(this.DataSource.MainObject);
            this.DataSource.List.Add(rowData);
            view.FocusedRow = rowData;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }

        //удаляет запись
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            G44_Data g44_Data = grid.GetFocusedRow() as G44_Data;
            if (g44_Data == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult rezult = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rezult == MessageBoxResult.Yes)
            {
                // The row is removed only after the user confirms with Yes.
                this.DataSource.List.Remove(g44_Data);

                // After removal the last remaining row is focused, not the neighbour of the
                // removed one.
                if (this.DataSource.List.Count > 0)
                    view.FocusedRow = this.DataSource.List[this.DataSource.List.Count - 1];

                // Deleting the only row leaves an empty list, so a fresh row is added, matching
                // what DataSourceChanged does.
                if (this.DataSource.List.Count == 0)
                    //при отсутствии записей добавить пустую
                {
                    this.DataSource.List.Add(new G44_Data(this.DataSource.MainObject));
                    view.FocusedRow = this.DataSource.List[0];
                }
            }
        }

        #region форма со справочниками

        //справочник "Код формы представления документа"
        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            this.OpenDocumentCode();
        }

        private void OpenDocumentCode()
        {
            if (this.view.FocusedRow != null && this.view.FocusedRow != null)
            {
                // The document date picks which version of the dictionary opens; Exec receives the
                // focused row to fill in.
                DateTime dDate = GTDService.GetDocumentDate(this.DataSource);
                AppData.Dictionarys.GetDictionary(AppData.Dictionarys.Direct.G44_DOCUMENT_PRESENTED_TYPE, dDate).Exec(this.view.FocusedRow, null);
            }
        }

        //справочник "Код органа, принимающего документ"
        private void linkCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                DateTime dDate = GTDService.GetDocumentDate(this.DataSource);
                AppData.Dictionarys.GetDictionary(AppData.Dictionarys.Direct.CUSTOM, AppData.Dictionarys.subCustoms.G44_CUSTOM_CODE, dDate).Exec(this.view.FocusedRow, null);
            }
        }

        //справочник "Код способа оплаты поступлений"
        private void linkCustomsPaymentModeCodeType_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                DateTime dDate = GTDService.GetDocumentDate(this.DataSource);
                AppData.Dictionarys.GetDictionary(AppData.Dictionarys.Direct.G44_CUSTOM_PAYING_MODE_CODE, dDate).Exec(this.view.FocusedRow, null);
            }
        }

        //справочник "Код специального режима"
        private void linkSpecialSimplifiedCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                // This dictionary and the two below are requested without a date.
                AppData.Dictionarys.GetDictionary(AppData.Dictionarys.Direct.G44_DOCUMENT_USAGE).Exec(this.view.FocusedRow, null);
            }
        }

        //справочник "Код страны ПИ"
        private void linkCountryCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                AppData.Dictionarys.GetDictionary(AppData.Dictionarys.Direct.COUNTRY).Exec(this.view.FocusedRow, null);
            }
        }

        //справочник "Код языка составления документа"
        private void linkOrganizationLanguage_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                AppData.Dictionarys.GetDictionary(AppData.Dictionarys.Direct.LANGUAGE).Exec(this.view.FocusedRow, null);
            }
        }
        #endregion

        /// <summary>
        /// The editor shows DateTime.MinValue as its empty value, matching the column settings made
        /// in the constructor.
        /// </summary>
        private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DateEdit).NullValue = DateTime.MinValue;
        }

        //грид - порядок
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                // The number shown is the row handle plus one, so it follows the grid's current
                // order; a row at handle 0 shows 1.
                e.Value = this.grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // A focused row is required even though every row is then removed.
            G44_Data g44_Data = grid.GetFocusedRow() as G44_Data;
            if (g44_Data == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult rezult = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rezult == MessageBoxResult.Yes)
            {
                // The cleared list gets one new empty row and it is focused, so the grid never
                // ends up without rows.
                this.DataSource.List.Clear();
                this.DataSource.List.Add(new G44_Data(this.DataSource.MainObject));
                    view.FocusedRow = this.DataSource.List[0];
            }
        }

        /// <summary>
        /// NonTarifRegulation (НТР)
        /// </summary>
        private void OpenNR()
        {
            string Code = "";
            Regime Regime = null;
            DateTime ExaminationDate = DateTime.MinValue;
            int GoodyNum = 0;

            // The goods code and number come from the TDGoody and the date and regime from its
            // parent TD; any other parent throws.
            if (this.DataSource.MainObject.MainObject is TD)
            {
                ExaminationDate = ((TD)this.DataSource.MainObject.MainObject).DateCalculate;
                Regime = ((TD)this.DataSource.MainObject.MainObject).Regime;
                Code = ((TDGoody)this.DataSource.MainObject).g33_1;
                GoodyNum = ((TDGoody)this.DataSource.MainObject).GoodyNum;
            }
            else throw new Exception("Не определен MainObject.");

            // Without a goods code there is nothing to look up, so a message is shown and the
            // window is not opened.
            if (string.IsNullOrEmpty(Code))
            {
                System.Windows.MessageBox.Show("Не выбран код товара!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            BindingList<NRGoody> data = new BindingList<NRGoody>();
            // SelectNR runs twice, with 1 and then 2 as its first argument; each item found is
            // wrapped with the goods number and code and with Direction set to that same value,
            // and both sets go into one list.
            BindingList<NonTarifRegulationItem> find = NonTarifRegulation.SelectNR(1, "", Code, ExaminationDate, true);
            foreach (NonTarifRegulationItem NRitem in find)
            {
                NRGoody NRGoody = new NRGoody();
                NRGoody.NRItem = NRitem;
                NRGoody.Goody.GoodyNumList.Add(GoodyNum);
                NRGoody.Goody.GoodyCode = Code;
                NRGoody.Direction = 1;
                data.Add(NRGoody);
            }
            find = NonTarifRegulation.SelectNR(2, "", Code, ExaminationDate, true);
            foreach (NonTarifRegulationItem NRitem in find)
            {
                NRGoody NRGoody = new NRGoody();
                NRGoody.NRItem = NRitem;
                NRGoody.Goody.GoodyNumList.Add(GoodyNum);
                NRGoody.Goody.GoodyCode = Code;
                NRGoody.Direction = 2;
                data.Add(NRGoody);
            }

            // The modal window can switch direction and starts on the direction of the
            // declaration's regime.
            NRWindow wndNR = new NRWindow(data);
            wndNR.ShowInTaskbar = false;
            wndNR.DirectionEnabled = true;

            wndNR.Direction = Regime.Direction;
            wndNR.ShowDialog();
        }

        private void bNR_Click(object sender, RoutedEventArgs e)
        {
            this.OpenNR();
        }

        private void eTIRPageNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only single-character input is checked and a non-digit is rejected; longer text
            // passes unchecked.
            if (e.Text != null && e.Text.Length == 1)
            {
                char c = e.Text[0];
                if (!Char.IsDigit(c))
                { e.Handled = true; }
            }
        }

        /// <summary>
        /// Меняет порядок полей вверх.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            G44_Data g44_Data = grid.GetFocusedRow() as G44_Data;
            if (g44_Data == null) return;
            // The focused row trades places with the one above; at index 0 nothing happens. For
            // example, with _i = 2 the rows at 1 and 2 swap.
            int _i = this.DataSource.List.IndexOf(g44_Data);
            if (_i > 0)
            {
                this.DataSource.List[_i] = this.DataSource.List[_i - 1];
                this.DataSource.List[_i - 1] = g44_Data;
                view.FocusedRow = null;
                // The moved row stays focused at its new index, so repeated clicks keep moving the
                // same row.
                view.FocusedRow = this.DataSource.List[_i - 1];
            }
        }
        /// <summary>
        /// Меняет порядок полей вниз.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            G44_Data g44_Data = grid.GetFocusedRow() as G44_Data;
            if (g44_Data == null) return;
            int _i = this.DataSource.List.IndexOf(g44_Data);
            // The last row cannot move down, so nothing happens when _i is Count - 1.
            if (_i < this.DataSource.List.Count - 1)
            {
                this.DataSource.List[_i] = this.DataSource.List[_i + 1];
                this.DataSource.List[_i + 1] = g44_Data;
                view.FocusedRow = null;
                view.FocusedRow = this.DataSource.List[_i + 1];
            }
        }

        private void ETemporaryImportCode_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace or Delete clears the whole selection of the combo box rather than editing
            // its text.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                (sender as ComboBoxEdit).EditValue = null;
            }
        }

        /// <summary>
        /// Кнопка сортировки по коду (Код формы представления документа)
        /// </summary>
        private void ButtonSort_OnClick(object sender, RoutedEventArgs e)
        {
            // The order is defined by G44.SortByCode.
            DataSource.SortByCode();
        }

        #region Копирование (Меню)

        private void menu_Loaded(object sender, RoutedEventArgs e)
        {
            // Paste is enabled whenever the buffer holds anything; itemPaste_Click then takes only
            // G44_Data items from it.
            itemPaste.IsEnabled = AppData.Buffer != null;
        }

        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows != null)
            {
                // The buffer keeps the selected row objects themselves; pasting makes copies of
                // them through Assign.
                AppData.Buffer = this.view.SelectedRows.ToList();
            }
        }

        private void itemCopy_all_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(this.DataSource.MainObject is TDGoody) || !(this.DataSource.MainObject.MainObject is TD))
                return;

            MessageBoxResult rezult = System.Windows.MessageBox.Show("Копировать выбранные документы  на все дополнительные наименования?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rezult != MessageBoxResult.Yes)
                return;

            // Each goods item of the TD, the current one included, gets a copy of every selected
            // G44_Data unless it already has a row with the same code, number and date. Rows
            // already in the current item are matched this way and are not added twice. EndLoad
            // runs in finally, so it is called even if copying fails.
            var selectedDoc = this.view.SelectedRows.ToList();
            (this.DataSource.MainObject.MainObject as TD).Goodys.ToList().ForEach(s =>
            {
                s.g44.BeginLoad();
                try
                {
                    foreach (var g in selectedDoc.Where(obj => obj != null && obj is G44_Data))
                    {
                        G44_Data newItem = new G44_Data(s.g44.MainObject);
                        newItem.Assign(g);
                        if (!s.g44.List.Any(d => d.DocumentCode == newItem.DocumentCode && d.DocumentNum == newItem.DocumentNum && d.DocumentDate == newItem.DocumentDate))
                        {
                            s.g44.List.Add(newItem);
                        }
                    }
                }
                finally
                {
                    s.g44.EndLoad();
                }
            });
        }

        private void itemPaste_Click(object sender, RoutedEventArgs e)
        {
            // Only a buffer that is an IList<object> is used, and pasted copies are added without
            // the duplicate check done by itemCopy_all_Click.
            IList<object> list = AppData.Buffer as IList<object>;
            if (list != null)
            {
                foreach (var g in list)
                {
                    if (g != null && g is G44_Data)
                    {
                        G44_Data newItem = new G44_Data(this.DataSource.MainObject);
                        newItem.Assign(g);
                        this.DataSource.List.Add(newItem);
                    }
                }
            }
        }

        private void delItemsAlll_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.SelectedRows == null && !(this.DataSource.MainObject is TDGoody) || !(this.DataSource.MainObject.MainObject is TD))
                return;

            MessageBoxResult rezult = System.Windows.MessageBox.Show("Удалить выбранные документы со всех дополнительных наименований?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rezult != MessageBoxResult.Yes)
                return;

            var selectedDoc = this.view.SelectedRows.ToList();
            // The goods are copied into a separate list first, and a null Goodys collection leaves
            // that list empty so no item is touched.
            var lstGoodies = new List<TDGoody>();
            var goodies = (this.DataSource.MainObject.MainObject as TD).Goodys;
            if (goodies != null)
                lstGoodies.AddRange(goodies);

            lstGoodies.ForEach(s =>
            {
                s.g44.BeginLoad();
                try
                {
                    foreach (var g in selectedDoc.Where(obj => obj != null && obj is G44_Data))
                    {
                        G44_Data newItem = new G44_Data(this.DataSource.MainObject);
                        newItem.Assign(g);
                        // A match needs equal code, number and date, and only the first match per
                        // selected document is removed from each goods item, the current one
                        // included.
                        var rm = s.g44.List.FirstOrDefault(d => d.DocumentCode == newItem.DocumentCode && d.DocumentNum == newItem.DocumentNum && d.DocumentDate == newItem.DocumentDate);
                        if (rm != null)
                            s.g44.List.Remove(rm);
                    }
                }
                finally
                {
                    s.g44.EndLoad();
                }
            });
        }

        #endregion  Копирование (Меню)
    }
}
