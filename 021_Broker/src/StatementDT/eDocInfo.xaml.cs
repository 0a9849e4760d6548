/*
 * Edits a list of document-info rows (a DocInfo) in a DevExpress grid, with detail editors for the
 * focused row. Setting DataSource binds the grid to DocInfo.List, adds one blank row if the list
 * is empty, and focuses the first row. Focusing a row that belongs to a StatementDT rebuilds the
 * goods-number multi-select from that statement's goods, and changes in the combo are written back
 * into the focused DocInfoItem. Add, delete and delete-all buttons edit the list; delete-all
 * leaves one blank row, and unloading calls ClearEmpty on the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using System.ComponentModel;
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using BrokerDataClasses.StatementDT;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses;
using Sector.Account;
using Sector.Core;
using System.Windows.Data;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace Broker.StatementDT
{
    /// <summary>
    /// Returns Visible only when the bound value is exactly the string "2"; any other string, null
    /// or non-string value gives Collapsed.
    /// </summary>
    public class RegNumberVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var docType = value as string;
            return docType == "2" ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// One-way converter: binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Same pattern as RegNumberVisibilityConverter, but visible only for the string "3".
    /// </summary>
    public class SignDateVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var docType = value as string;
            return docType == "3" ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public partial class eDocInfo : UserControl
    {
        /// <summary>
        /// Assigned in the static constructor together with its change callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Element meant to take focus first; bAdd_Click also sends keyboard focus here.
        /// </summary>
        public UIElement DefaultElement { get { return eCodeDoc; } }

        public eDocInfo()
        {
            this.InitializeComponent();

            // One DateEditSettings instance is shared by three grid columns so that each treats
            // DateTime.MinValue as its empty value; the standalone date editors below get the same
            // NullValue.
            var dateSetting = new DateEditSettings();
            dateSetting.NullValue = DateTime.MinValue;
            clmDocDate.EditSettings = dateSetting;
            cDocumentStartDate.EditSettings = dateSetting;
            cDocumentEndDate.EditSettings = dateSetting;

            ePrDocumentDate.NullValue = DateTime.MinValue;
            eSignDate.NullValue = DateTime.MinValue;
            eDocumentBeginActionsDate.NullValue = DateTime.MinValue;
            eDocumentEndActionsDate.NullValue = DateTime.MinValue;
        }

        private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Only a DocInfoItem whose MainObject is a StatementDT gets a goods list; for any
            // other row the combo keeps its previous items.
            DocInfoItem focusedItem = view.FocusedRow as DocInfoItem;
            if (focusedItem != null)
            {
                BrokerDataClasses.StatementDT.StatementDT statementDT = focusedItem.MainObject as BrokerDataClasses.StatementDT.StatementDT;
                if (statementDT != null)
                {
                    // The handler is detached while ItemsSource and SelectedItems are assigned
                    // from code, so comboGoodyNums_SelectedChanged does not run mid-update and
                    // rewrite the row's stored selection.
                    comboGoodyNums.SelectedChanged -= new EventHandler(comboGoodyNums_SelectedChanged);

                    List<int> allGoodyNums = GetAllGoodyNums(statementDT);
                    Dictionary<string, object> itemsSource = GetGoodyNumItems(allGoodyNums);
                    // With AllGoodys every goods number is selected, otherwise only the row's
                    // stored numbers; e.g. goods 1, 2, 3 with stored [2] gives three items with
                    // only "Товар 2" selected.
                    Dictionary<string, object> selectedItems = focusedItem.AllGoodys ? GetGoodyNumItems(allGoodyNums) : GetGoodyNumItems(GetDocGoodyNums(focusedItem.ListGoodyNums));

                    comboGoodyNums.ItemsSource = itemsSource;
                    comboGoodyNums.SelectedItems = selectedItems;

                    if (focusedItem.AllGoodys)
                    {
                        comboGoodyNums.SetAllGoodys();
                    }

                    comboGoodyNums.SelectedChanged += new EventHandler(comboGoodyNums_SelectedChanged);
                }
            }
        }

        /// <summary>
        /// Copies the combo state into the focused row. When the combo text equals "Все товары" the
        /// row gets AllGoodys set and an empty explicit list; otherwise the list is rebuilt from
        /// the selected values, each wrapped in a new GoodyNumInfo tied to the same MainObject.
        /// </summary>
        private void comboGoodyNums_SelectedChanged(object sender, EventArgs e)
        {
            DocInfoItem focusedItem = view.FocusedRow as DocInfoItem;
            if (focusedItem != null)
            {
                BrokerDataClasses.StatementDT.StatementDT statementDT = focusedItem.MainObject as BrokerDataClasses.StatementDT.StatementDT;
                if (statementDT != null)
                {
                    if (comboGoodyNums.Text == "Все товары")
                    {
                        focusedItem.AllGoodys = true;
                        focusedItem.ListGoodyNums.Clear();
                    }
                    else
                    {
                        focusedItem.AllGoodys = false;
                        focusedItem.ListGoodyNums.Clear();
                        // The values are the boxed ints stored by GetGoodyNumItems, unboxed by the
                        // foreach.
                        foreach (int intNum in comboGoodyNums.SelectedItems.Values)
                        {
                            GoodyNumInfo goodyNum = new GoodyNumInfo(focusedItem.MainObject);
                            goodyNum.Num = intNum;
                            focusedItem.ListGoodyNums.Add(goodyNum);
                        }
                    }
                }
            }
        }

        private List<int> GetAllGoodyNums(BrokerDataClasses.StatementDT.StatementDT statementDT)
        {
            List<int> result = new List<int>();

            foreach (StatementDTGoody goody in statementDT.Goodys)
            {
                result.Add(goody.GoodyNum);
            }

            return result;
        }

        private List<int> GetDocGoodyNums(System.ComponentModel.BindingList<GoodyNumInfo> data)
        {
            List<int> result = new List<int>();

            foreach (GoodyNumInfo goodyInfo in data)
            {
                result.Add(goodyInfo.Num);
            }

            return result;
        }

        /// <summary>
        /// Maps each display label ("Товар " plus the number) to the number itself; a repeated
        /// goods number makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, object> GetGoodyNumItems(List<int> goodyNums)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            foreach (int num in goodyNums)
            {
                result.Add("Товар " + num.ToString(), num);
            }

            return result;
        }

        #region dependency
        /// <summary>
        /// Registers DataSource with DataSourceChanged as its change callback.
        /// </summary>
        static eDocInfo()
        {
            PropertyMetadata metadataDataSource = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(DocInfo), typeof(eDocInfo), metadataDataSource);
        }

        public DocInfo DataSource
        {
            get { return GetValue(DataSourceProperty) as DocInfo; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Throws for null, and for any value that is not a DocInfo (naming its type). For a
        /// DocInfo, the grid is bound to its List, an empty list gets one new DocInfoItem so the
        /// detail editors have a row to show, and row 0 is focused.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eDocInfo.DataSource не может быть null.");
            eDocInfo control = (eDocInfo)sender;

            if (e.NewValue is DocInfo)
            {
                DocInfo value = (DocInfo)e.NewValue;
                control.grid.ItemsSource = value.List;

                if (value.List.Count == 0)
                {
                    DocInfoItem docInfoItem = new DocInfoItem((BrokerSaveObject)value.MainObject);
                    value.List.Add(docInfoItem);
                }

                // Once the insert above has run, the list has at least one row here, so row 0 is
                // focused.
                if (value.List.Any())
                {
                    control.view.FocusedRow = value.List[0];
                }
            }
            else { throw new Exception("eDocInfo.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\""); }
        }
        #endregion

        #region click event
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row shares the source's MainObject; the cast throws InvalidCastException if
            // it is not a BrokerSaveObject.
            DocInfoItem item = new DocInfoItem((BrokerSaveObject)DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;
            // Keyboard focus goes to eCodeDoc so typing starts in the new row's code field.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeDoc);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // With no focused row a message is shown and nothing is removed; otherwise removal
            // needs a Yes answer.
            DocInfoItem item = grid.GetFocusedRow() as DocInfoItem;

            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(item);
            }
        }

        /// <summary>
        /// Returns to the previous layer through the LayerManager stored in Tag, using this
        /// control's Z-index, then clears LastLayerTypeName.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }
        #endregion

        #region validation and select text
        /// <summary>
        /// On Enter, refreshes the sender's binding so the typed value is committed, then moves
        /// focus to the next element, like Tab.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Runs only with a focused row: takes the date from GTDService.GetDocumentDate for the
        /// source and executes the document-code dictionary for that date against the focused row.
        /// </summary>
        private void linkCodeDoc_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(DictionaryCode.GTD_DocInfoCode, date).Exec(grid.View.FocusedRow, null);
            }
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation is asked only when there are rows; after clearing, one blank row is
            // added back and focused, as DataSourceChanged does, so the grid is not left empty.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new DocInfoItem((BrokerSaveObject)DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }
        #endregion

        /// <summary>
        /// On unload, DataSource.ClearEmpty is called on the source.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DataSource.ClearEmpty();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Opens the instruction for the current source under the key "g40".
            Helper.OpenInstruction(DataSource, "g40");
        }

        /// <summary>
        /// Sets NullValue to DateTime.MinValue again when a date editor loads.
        /// </summary>
        private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e)
        {
            ((DateEdit)sender).NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Same flow as linkCodeDoc_Click, but executes the document-signature dictionary for the
        /// focused row.
        /// </summary>
        private void linkSign_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(DictionaryCode.GTD_DocSignCode, date).Exec(grid.View.FocusedRow, null);
            }
        }
    }
}
