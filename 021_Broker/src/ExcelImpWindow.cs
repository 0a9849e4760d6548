/*
 * Lets the user map the columns of an Excel sheet onto properties of the items in a binding list,
 * then imports the rows into that list. The constructor checks its inputs, and Init opens the file
 * to read a preview into an XList. Through PropDescriptor and TemplSelector, that XList shows row
 * 0 as a mapping row of combo editors and the later rows as sample cells whose edits are ignored.
 * Picking a property in a row-0 combo goes through PropDescriptor.SetValue into
 * XList.SetPropertyValue, which records the column letter and property name in XList.Fields.
 * bImport_Click reopens the file, passes Fields and the row range to ExcelImport.LoadData,
 * post-processes DocG40 or TransportMeans items, and reports the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using System.ComponentModel;
using BrokerDataClasses;
using Sector.Core;
using System.IO;
using BrokerDataClasses.Excel;
using System.Runtime.CompilerServices;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для ExcelImpWindow.xaml
    /// </summary>
    public partial class ExcelImpWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Owner object handed to LoadData. When its MainObject is a GTD, it also supplies the
        /// goods code and declaration date checked after a DocG40 import.
        /// </summary>
        private SaveObject fMainObject;
        /// <summary>
        /// Target list. The runtime type of its Item indexer decides which properties can be
        /// mapped, and LoadData fills it on import.
        /// </summary>
        private IBindingList fData;
        /// <summary>
        /// Workbook path, opened once in Init for the preview and again in bImport_Click for the
        /// import.
        /// </summary>
        private string fFileName;

        /// <summary>
        /// Validation runs before InitializeComponent, so a missing file or a null list throws
        /// before any UI is built. The fields must be assigned before Init, which reads fFileName
        /// and fData. Visibility.Hidden hides the checkbox but keeps its layout space.
        /// </summary>
        public ExcelImpWindow(string fileName, IBindingList data, SaveObject mainObject, bool showChkAllGoodys)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception("Не найден файл \"" + fileName + "\"");
            }
            if (data == null)
            {
                throw new Exception("data - не может быть null.");
            }
            fMainObject = mainObject;
            fFileName = fileName;
            fData = data;
            InitializeComponent();
            Init();
            chkAllGoodys.Visibility = showChkAllGoodys ? Visibility.Visible : Visibility.Hidden;
        }

        #region Properties
        /// <summary>
        /// Preview and mapping source for the grid, built in Init. Its Fields list carries the
        /// user's column bindings into the import.
        /// </summary>
        private XList fDataView;
        private List<ClassPropery> fClassPropertyList;
        /// <summary>
        /// Properties of the item type offered in every mapping combo. The setter raises
        /// PropertyChanged only when the reference changes, which refreshes the OneWay bindings
        /// made in ComboBoxEdit_Loaded.
        /// </summary>
        public List<ClassPropery> ClassPropertyList
        {
            get { return fClassPropertyList; }
            set
            {
                if (fClassPropertyList != value)
                {
                    fClassPropertyList = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so the ClassPropertyList setter
        /// reports "ClassPropertyList" without passing it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public String Errors { get; private set; }

        /// <summary>
        /// True only when Errors holds something besides whitespace; null and blank both give
        /// false.
        /// </summary>
        public bool IsErrorsContains
        {
            get { return Errors != null && Errors.Trim() != ""; }
        }

        #endregion Properties
        #region Events
        /// <summary>
        /// Reads the preview and rebuilds the grid columns. The wait cursor and the open workbook
        /// are both released in finally, so an exception from Open or from the type check still
        /// restores the cursor and closes the file.
        /// </summary>
        private void Init()
        {
            ExcelImport exim = new ExcelImport();
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                exim.Open(fFileName);
                // Takes the return type of the list's Item indexer as the element type; for a
                // BindingList<T> this is T.
                Type itemType = fData.GetType().GetProperty("Item").PropertyType;
                // IsSubclassOf is strict, so an element type of exactly SaveObject is rejected
                // along with unrelated types.
                if (!itemType.IsSubclassOf(typeof(SaveObject)))
                {
                    throw new Exception(string.Format("Тип \"{0}\" не является наследником SaveObject", itemType.FullName));
                }
                ClassPropertyList = ExcelImport.GetPropertyToLoad(itemType);

                fDataView = new XList(exim.GetFirst15());
                TemplSelector templSel = new TemplSelector();
                // Detaching the source before clearing the columns keeps the grid from binding old
                // columns to the new view.
                grid.ItemsSource = null;
                grid.Columns.Clear();
                // Adds one grid column per descriptor: Num first, then the sorted ExcelRec
                // property names. All columns share the selector that puts combos in row 0.
                foreach (PropertyDescriptor descript in ((ITypedList)fDataView).GetItemProperties(null))
                {
                    GridColumn gc = new GridColumn() { FieldName = descript.Name, Name = descript.Name, Header = descript.Name };
                    // Num shows the row number, so it gets a narrow column titled #.
                    if (gc.FieldName == "Num")
                    {
                        gc.Header = "#";
                        gc.Width = 50;
                    }

                    gc.CellTemplateSelector = templSel;
                    grid.Columns.Add(gc);
                }
                grid.ItemsSource = fDataView;
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                exim.Close();
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Runs the import with the current mapping and sets DialogResult to true once LoadData
        /// returns, whatever it reported. If LoadData throws, the cursor is restored and the file
        /// closed, but DialogResult stays unset and the exception propagates.
        /// </summary>
        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            String error = null;
            bool IsTruncate = false;
            var hasExcelFieldBind = false;
            // At least one non-blank FieldName is required; otherwise the user is warned and the
            // window stays open.
            for (Int32 ii = 0; ii < fDataView.Fields.Count; ii++)
            {
                if (fDataView.Fields[ii].FieldName != null && fDataView.Fields[ii].FieldName.Trim() != "")
                {
                    hasExcelFieldBind = true;
                    break;
                }
            }

            if (!hasExcelFieldBind)
            {
                MessageBox.Show(this, "Не выбраны поля для импортирования!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            BrokerDataClasses.Excel.ExcelImport excel = new BrokerDataClasses.Excel.ExcelImport();
            try
            {
                BrokerDataClasses.AppData.SetWaitCursor();
                excel.Open(fFileName);
                // The spin editors' values are cast to int as the start and end of the range.
                // error and IsTruncate come back by ref. The checkbox is passed as the clear flag,
                // and its null state counts as false.
                excel.LoadData(fDataView.Fields, fData, (int)eStart.Value, (int)eEnd.Value, fMainObject, ref error,
                    ref IsTruncate, eClearList.IsChecked == true);

                // A type-pattern switch on the list's runtime type picks the post-processing; any
                // other list type gets none.
                switch (fData)
                {
                    case BindingList<DocG40> g40List:
                        bool setUsd = false;
                        bool setEur = false;
                        // Goods code from the first goods item of the owning GTD; null when the
                        // owner is not a GTD or the chain yields null.
                        string code3011 = (fMainObject?.MainObject as BrokerDataClasses.GTD)?.Goodys[0]?.g37.G37_12;
                        // && binds tighter than ||, so this reads as code 4077, or code 4078 with
                        // a declaration date on or after G40.CalcCurrencyForDocDate. A null date
                        // makes that comparison false.
                        if (code3011 == "4077"
                            || code3011 == "4078" && 
                            (fMainObject?.MainObject as BrokerDataClasses.GTD)?.gA.Date >= BrokerDataClasses.G40.CalcCurrencyForDocDate)

                        {
                            // Each flag is set when at least one row has a zero rate. Once a flag
                            // is set, the loop below writes the looked-up rate into every dated
                            // row, not only the zero ones.
                            setUsd = g40List?.Any(x => x.CurUSD == 0) == true;
                            setEur = g40List?.Any(x => x.CurEUR == 0) == true;
                        }
                        // Caches the USD and EUR rates per calendar date, so rows sharing a date
                        // cost one pair of lookups. Three rows dated the same day make two
                        // GetCurrencyRate calls in total, not six.
                        Dictionary<DateTime, Tuple<decimal, decimal>> dictionaryUsdEur = new Dictionary<DateTime, Tuple<decimal, decimal>>();
                        foreach (DocG40 value in g40List.Cast<DocG40>())
                        {
                            if (setUsd || setEur)
                            {
                                // While rates are being set, rows whose DocDate falls on
                                // DateTime.MinValue are skipped entirely, which also skips their
                                // DoAfterImportFromExcel call.
                                if (value.DocDate.Date == DateTime.MinValue)
                                    continue;
                                // A missing rate is stored as 0. dollarEuro is assigned inside the
                                // Add call, so both the cached path and the fresh path leave it
                                // filled.
                                if (!dictionaryUsdEur.TryGetValue(value.DocDate.Date, out Tuple<decimal, decimal> dollarEuro))
                                    dictionaryUsdEur.Add(
                                        value.DocDate.Date,
                                        dollarEuro = new Tuple<decimal, decimal>(
                                        CurrencyRate.GetCurrencyRate("398", "USD", value.DocDate.Date, false)?.Rate ?? 0,
                                        CurrencyRate.GetCurrencyRate("398", "EUR", value.DocDate.Date, false)?.Rate ?? 0)
                                        );
                                if (setUsd)
                                    value.CurUSD = dollarEuro.Item1;
                                if (setEur)
                                    value.CurEUR = dollarEuro.Item2;
                            }
                            // Runs for every row when no rate is set, and only for dated rows
                            // otherwise.
                            value.DoAfterImportFromExcel();
                        }
                        break;
                    case BindingList<TransportMeans> lstTransportMeans:
                        // Each transport item gets its post-import hook; this list type has no
                        // rate step.
                        foreach (TransportMeans value in lstTransportMeans.Cast<TransportMeans>())
                            value.DoAfterImportFromExcel();
                        break;
                }
            }
            finally
            {
                BrokerDataClasses.AppData.SetDefaultCursor();
                excel.Close();
            }

            // An error report takes precedence. The truncation notice or the success message
            // appears only when error is blank and the list has rows.
            if (error != null && error.Trim() != "")
            {
                var errorForm = new ExcelErrorWindow(error);
                errorForm.ShowDialog();
            }
            else if (fData.Count > 0)
            {
                if (IsTruncate)
                {
                    MessageBox.Show(this, "При затягивании данных из Excel, были обрезаны некоторые данные, ограниченные по длине.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(this, "Данные успешно импортированы из Excel!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // Items with TransportSign false and a null or empty TransportKindCode are counted
                // as trailers, and the user is told how many still need the type filled in by
                // hand.
                if (fData is BindingList<TransportMeans> bindingListTransportMeans)
                {
                    int countTrailersWithoutTransportKind = bindingListTransportMeans.Cast<TransportMeans>().Count(tm => !tm.TransportSign && string.IsNullOrEmpty(tm.TransportKindCode));
                    if (countTrailersWithoutTransportKind > 0)
                    {
                        MessageBox.Show(this, $"У {countTrailersWithoutTransportKind} прицепов не заполнен 'Тип Т.С.'. Заполните вручную для корректной работы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            else
            {
                MessageBox.Show(this, "Нет данных в Excel!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            // Reached after every import that does not throw, including the error and no-data
            // branches.
            this.DialogResult = true;
        }
        #endregion Events


        #region ComboEdit
        /// <summary>
        /// Runs for each combo in the mapping row. Values are ClassPropery.Property strings and
        /// labels are Name. The OneWay binding to the window's ClassPropertyList lets every combo
        /// pick up a replaced list.
        /// </summary>
        private void ComboBoxEdit_Loaded(object sender, RoutedEventArgs e)
        {
            DevExpress.Xpf.Editors.ComboBoxEdit view = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
            if (view != null)
            {
                view.ValueMember = "Property";
                view.DisplayMember = "Name";
                Binding binding = new Binding("ClassPropertyList")
                {
                    Source = this,
                    Mode = BindingMode.OneWay
                };
                view.SetBinding(DevExpress.Xpf.Editors.LookUpEditBase.ItemsSourceProperty, binding);
            }
        }
        /// <summary>
        /// True only between PopupOpening and PopupClosed, so EditValueChanged reacts to choices
        /// made in the popup and ignores value changes made while no popup is open.
        /// </summary>
        private bool isAllowChangeValue;
        /// <summary>
        /// Keeps each property selectable for one column at a time: the previous choice's IsEnabled
        /// goes back to true and the new choice's goes to false. For example, switching a column
        /// from X to Y re-enables X and disables Y.
        /// </summary>
        private void ComboBoxEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (isAllowChangeValue == false) return;
            string newValue = e.NewValue as string;
            string oldValue = e.OldValue as string;
            if (!String.IsNullOrEmpty(oldValue))
            {
                var oldOne = ClassPropertyList.FirstOrDefault(a => a.Property == oldValue);
                if (oldOne != null)
                {
                    oldOne.IsEnabled = true;
                }
            }
            if (!String.IsNullOrEmpty(newValue))
            {
                var newOne = ClassPropertyList.FirstOrDefault(a => a.Property == newValue);
                if (newOne != null)
                {
                    newOne.IsEnabled = false;
                }
            }
        }

        private void ComboBoxEdit_Editor_PopupClosed(object sender, DevExpress.Xpf.Editors.ClosePopupEventArgs e)
        {
            isAllowChangeValue = false;
        }

        private void ComboBoxEdit_Editor_PopupOpening(object sender, DevExpress.Xpf.Editors.OpenPopupEventArgs e)
        {
            isAllowChangeValue = true;
        }
        #endregion ComboEdit
    }

    /// <summary>
    /// Chooses the cell template by position: row handle 0 outside the Num column gets
    /// ComboTemplate, and every other cell gets TextTemplate. Both are looked up from the
    /// container's resources, and FindResource throws when a key is missing.
    /// </summary>
    class TemplSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The casts expect a GridCellData whose Data is a RowTypeDescriptor; any other item
            // throws InvalidCastException.
            GridCellData celldata = (GridCellData)item;
            DevExpress.Xpf.Data.RowTypeDescriptor rtd = (DevExpress.Xpf.Data.RowTypeDescriptor)celldata.Data;
            if (rtd.RowHandle.Value == 0 && celldata.Column.Name != "Num")
            {
                return (DataTemplate)((FrameworkElement)container).FindResource("ComboTemplate");
            }
            else
            {
                return (DataTemplate)((FrameworkElement)container).FindResource("TextTemplate");
            }
        }
    }

    /// <summary>
    /// Describes one XList column. The component the grid passes in is the row index returned by
    /// the XList indexer, so GetValue and SetValue forward that row and this descriptor's column
    /// index to XList.
    /// </summary>
    class PropDescriptor : PropertyDescriptor
    {
        private string propertyName;
        private bool isReadOnly;

        private XList list;
        /// <summary>
        /// Column position: 0 is Num, and 1 to 26 map to the letter columns in XList.
        /// </summary>
        private int index;
        public PropDescriptor(XList list, int index, string propertyName, bool isReadOnly)
            : base(propertyName, null)
        {
            this.propertyName = propertyName;
            this.isReadOnly = isReadOnly;
            this.list = list;
            this.index = index;
        }
        public override bool CanResetValue(object component)
        {
            return false;
        }
        public override object GetValue(object component)
        {
            return list.GetPropertyValue((int)component, index);
        }
        public override void SetValue(object component, object val)
        {
            list.SetPropertyValue((int)component, index, val);
        }
        public override bool IsReadOnly
        {
            get { return isReadOnly; }
        }
        public override string Name
        {
            get { return propertyName; }
        }
        public override Type ComponentType
        {
            get { return typeof(XList); }
        }
        /// <summary>
        /// Declared as object, so the grid gets no type information for cell values.
        /// </summary>
        public override Type PropertyType
        {
            get { return typeof(object); }
        }
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }

    /// <summary>
    /// Virtual list of preview rows for the grid. Position 0 is the mapping row, and position r
    /// from 1 upward shows fData[r - 1]. Each item is its own index, resolved to cells through
    /// PropDescriptor.
    /// </summary>
    class XList : IList, ITypedList
    {
        private PropertyDescriptorCollection columnCollection;
        /// <summary>
        /// Preview records read from the sheet in Init.
        /// </summary>
        private List<ExcelRec> fData;

        /// <summary>
        /// One FieldData per ExcelRec property, in sorted order. Entry i belongs to column index i
        /// + 1 and is what bImport_Click hands to LoadData.
        /// </summary>
        public List<BrokerDataClasses.Excel.FieldData> Fields;

        public XList(List<ExcelRec> datasource)
        {
            Fields = new List<BrokerDataClasses.Excel.FieldData>();
            fData = datasource;
            CreateColumnCollection();
        }
        /// <summary>
        /// Sorts the ExcelRec properties by name, then builds descriptor 0 for Num, and descriptor
        /// i + 1 plus Fields[i] for the i-th sorted name. GetPropertyValue and SetPropertyValue
        /// read index 1 as A through 26 as Z, so the sorted names have to line up with those
        /// letters.
        /// </summary>
        protected virtual void CreateColumnCollection()
        {
            System.Reflection.PropertyInfo[] infos;
            infos = typeof(ExcelRec).GetProperties();

            PropDescriptor[] descriptors;
            int i, j;

            System.Reflection.PropertyInfo t;
            // Exchange sort by String.Compare, ascending. GetProperties gives no guaranteed order,
            // so the sort fixes the column order.
            for (i = 0; i < infos.Length; i++)
            {
                for (j = i + 1; j < infos.Length; j++)
                {
                    if (String.Compare(infos[j].Name, infos[i].Name) < 0)
                    {
                        t = infos[i];
                        infos[i] = infos[j];
                        infos[j] = t;
                    }
                }
            }
            // One extra slot for the Num column at position 0.
            descriptors = new PropDescriptor[infos.Length + 1];
            descriptors[0] = new PropDescriptor(this, 0, "Num", false);
            for (i = 0; i < infos.Length; i++)
            {
                BrokerDataClasses.Excel.FieldData field = new BrokerDataClasses.Excel.FieldData();
                field.ExcelCol = infos[i].Name;
                this.Fields.Add(field);
                descriptors[i + 1] = new PropDescriptor(this, i + 1, infos[i].Name, false);
            }
            columnCollection = new PropertyDescriptorCollection(descriptors);
        }
        /// <summary>
        /// Only the mapping row is editable: an edit to row 0 outside Num sets Fields[columnIndex -
        /// 1] to the sheet letter and the chosen name, and edits anywhere else are dropped. For
        /// example, choosing a property in column index 3 stores ExcelCol C on Fields[2].
        /// </summary>
        public void SetPropertyValue(int rowIndex, int columnIndex, object value)
        {
            if (rowIndex == 0 && columnIndex > 0)
            {
                if (columnIndex == 1)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "A";
                }
                else if (columnIndex == 2)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "B";
                }
                else if (columnIndex == 3)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "C";
                }
                else if (columnIndex == 4)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "D";
                }
                else if (columnIndex == 5)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "E";
                }
                else if (columnIndex == 6)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "F";
                }
                else if (columnIndex == 7)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "G";
                }
                else if (columnIndex == 8)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "H";
                }
                else if (columnIndex == 9)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "I";
                }
                else if (columnIndex == 10)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "J";
                }
                else if (columnIndex == 11)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "K";
                }
                else if (columnIndex == 12)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "L";
                }
                else if (columnIndex == 13)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "M";
                }
                else if (columnIndex == 14)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "N";
                }
                else if (columnIndex == 15)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "O";
                }
                else if (columnIndex == 16)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "P";
                }
                else if (columnIndex == 17)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "Q";
                }
                else if (columnIndex == 18)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "R";
                }
                else if (columnIndex == 19)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "S";
                }
                else if (columnIndex == 20)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "T";
                }
                else if (columnIndex == 21)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "U";
                }
                else if (columnIndex == 22)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "V";
                }
                else if (columnIndex == 23)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "W";
                }
                else if (columnIndex == 24)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "X";
                }
                else if (columnIndex == 25)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "Y";
                }
                else if (columnIndex == 26)
                {
                    this.Fields[columnIndex - 1].ExcelCol = "Z";
                }
                else
                {
                    // Indexes past 26 have no letter and throw.
                    throw new Exception("Не верный индекс столбца");
                }

                // Any field already holding this name is cleared first, so a name picked here ends
                // up on one column only. A non-string value becomes null.
                string valueString = value as string;
                for (Int32 ii = 0; ii < Fields.Count; ii++)
                {
                    if(Fields[ii].FieldName == valueString)
                    {
                        Fields[ii].FieldName = "";
                    }
                }
                this.Fields[columnIndex - 1].FieldName = valueString;
            }
        }
        /// <summary>
        /// Data rows return the row number for Num and the matching ExcelRec letter property
        /// otherwise. Row 0 returns the chosen field names, or an empty string under Num, and
        /// negative rows also give an empty string.
        /// </summary>
        public object GetPropertyValue(int rowIndex, int columnIndex)
        {
            if (rowIndex > 0)
            {
                if (columnIndex == 0)
                {
                    return rowIndex;
                }
                if (columnIndex == 1)
                {
                    return fData[rowIndex - 1].A;
                }
                if (columnIndex == 2)
                {
                    return fData[rowIndex - 1].B;
                }
                if (columnIndex == 3)
                {
                    return fData[rowIndex - 1].C;
                }
                if (columnIndex == 4)
                {
                    return fData[rowIndex - 1].D;
                }
                if (columnIndex == 5)
                {
                    return fData[rowIndex - 1].E;
                }
                if (columnIndex == 6)
                {
                    return fData[rowIndex - 1].F;
                }
                if (columnIndex == 7)
                {
                    return fData[rowIndex - 1].G;
                }
                if (columnIndex == 8)
                {
                    return fData[rowIndex - 1].H;
                }
                if (columnIndex == 9)
                {
                    return fData[rowIndex - 1].I;
                }
                if (columnIndex == 10)
                {
                    return fData[rowIndex - 1].J;
                }
                if (columnIndex == 11)
                {
                    return fData[rowIndex - 1].K;
                }
                if (columnIndex == 12)
                {
                    return fData[rowIndex - 1].L;
                }
                if (columnIndex == 13)
                {
                    return fData[rowIndex - 1].M;
                }
                if (columnIndex == 14)
                {
                    return fData[rowIndex - 1].N;
                }
                if (columnIndex == 15)
                {
                    return fData[rowIndex - 1].O;
                }
                if (columnIndex == 16)
                {
                    return fData[rowIndex - 1].P;
                }
                if (columnIndex == 17)
                {
                    return fData[rowIndex - 1].Q;
                }
                if (columnIndex == 18)
                {
                    return fData[rowIndex - 1].R;
                }
                if (columnIndex == 19)
                {
                    return fData[rowIndex - 1].S;
                }
                if (columnIndex == 20)
                {
                    return fData[rowIndex - 1].T;
                }
                if (columnIndex == 21)
                {
                    return fData[rowIndex - 1].U;
                }
                if (columnIndex == 22)
                {
                    return fData[rowIndex - 1].V;
                }
                if (columnIndex == 23)
                {
                    return fData[rowIndex - 1].W;
                }
                if (columnIndex == 24)
                {
                    return fData[rowIndex - 1].X;
                }
                if (columnIndex == 25)
                {
                    return fData[rowIndex - 1].Y;
                }
                if (columnIndex == 26)
                {
                    return fData[rowIndex - 1].Z;
                }
                // Indexes past 26 throw here as well, matching SetPropertyValue.
                throw new Exception("Не верный индекс столбца");
            }
            if (rowIndex == 0)
            {
                if (columnIndex > 0)
                {
                    return this.Fields[columnIndex - 1].FieldName;
                }
                return "";
            }
            return "";
        }

        #region ITypedList Members

        /// <summary>
        /// Returns the same collection whatever accessors are passed, so nested lists get no
        /// columns of their own.
        /// </summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] descs)
        {
            return columnCollection;
        }

        string ITypedList.GetListName(PropertyDescriptor[] descs)
        {
            return "";
        }

        #endregion ITypedList Members
        #region IList Members
        /// <summary>
        /// One more than the preview records, for the mapping row: five records give six grid rows.
        /// </summary>
        public virtual int Count
        {
            get { return fData.Count + 1; }
        }
        public virtual bool IsSynchronized
        {
            get { return true; }
        }
        public virtual object SyncRoot
        {
            get { return true; }
        }
        public virtual bool IsReadOnly
        {
            get { return false; }
        }
        public virtual bool IsFixedSize
        {
            // The list is fixed size and the mutating members below throw NotSupportedException,
            // so the grid cannot add or remove rows.
            get { return true; }
        }

        public virtual IEnumerator GetEnumerator()
        {
            return null;
        }
        public virtual void CopyTo(Array array, int fIndex)
        {
        }
        public virtual int Add(object val)
        {
            throw new NotSupportedException();
        }
        public virtual void Clear()
        {
            throw new NotSupportedException();
        }
        public virtual bool Contains(object val)
        {
            throw new NotSupportedException();
        }
        public virtual int IndexOf(object val)
        {
            throw new NotSupportedException();
        }
        public virtual void Insert(int fIndex, object val)
        {
            throw new NotSupportedException();
        }
        public virtual void Remove(object val)
        {
            throw new NotSupportedException();
        }
        public virtual void RemoveAt(int fIndex)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns the index itself as the row object, which PropDescriptor casts back to int;
        /// assignments are ignored.
        /// </summary>
        object IList.this[int fIndex]
        {
            get { return fIndex; }
            set { }
        }
        #endregion IList Members
    }
}
