/*
 * Edits a GoodsGroupDescription: a list of GoodsGroupInformation rows shown in a DevExpress grid,
 * with editors for the focused row and a few header fields. Assigning DataSource runs
 * DataSourceChanged, which moves the ListChanged subscription to the new list, rebinds the header
 * editors, points the grid at the list, adds a blank row if the list is empty and fills the TNVED
 * description and currency from the parent document. Row additions and deletions, whether from the
 * buttons or the list itself, refresh the suggestion combo boxes and the goods-name picker. Editor
 * casing follows the shared print setting through a PropertyChanged subscription taken in the
 * constructor and dropped in UserControl_Unloaded. The same Unloaded handler writes the last row's
 * field order and the summed invoice cost back for a GTD goods item.
 */
using BrokerDataClasses;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Data;
using Sector.Core;
using BrokerDataClasses.Service;
using System.Windows.Documents;
using BrokerDataClasses.StatementDT;
using BrokerDataClasses.KTS;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Broker.SprDlg;

namespace Broker.GTD
{
    using StatementDT = BrokerDataClasses.StatementDT.StatementDT;

    /// <summary>
    /// Interaction logic for eGoodsGroupDescription.xaml
    /// </summary>
    public partial class eGoodsGroupDescription : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every assignment of DataSource goes through that method.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        public BrokerDataClasses.GoodsGroupDescription DataSource
        {
            // The as-cast returns null while nothing has been assigned, because the registration
            // gives no default value.
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsGroupDescription; }
            set { SetValue(DataSourceProperty, value); }
        }

        public eGoodsGroupDescription()
        {
            InitializeComponent();

            // The date editor treats DateTime.MinValue as its empty value.
            this.dateEdit1.NullValue = DateTime.MinValue;

            // The description and name editors flatten pasted multi-line text to one line. The
            // serial number editor instead turns each pasted line into a comma-separated entry.
            DataObject.AddPastingHandler(this.eGoodsDescription, new DataObjectPastingEventHandler(OnPaste));
            DataObject.AddPastingHandler(this.eGoodsName, new DataObjectPastingEventHandler(OnPaste));
            DataObject.AddPastingHandler(this.eSerialNumber, new DataObjectPastingEventHandler(OnPasteSerialNumbers));

            // Restores the TNVED expander's saved state before the control is shown;
            // LoadStateExpanderTnved detaches the save handlers while it does so.
            LoadStateExpanderTnved();

            // This subscription to the shared print settings is removed in UserControl_Unloaded;
            // the initial SetCharacterCasing call applies the current setting at once.
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
            SetCharacterCasing();
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of AllowLowerCase re-applies casing; every other print property change
            // is ignored.
            if (e.PropertyName == "AllowLowerCase")
            {
                SetCharacterCasing();
            }
        }

        private void SetCharacterCasing()
        {
            // One casing value from the print settings is applied to every editor below, so they
            // all switch together.
            CharacterCasing cc = AppData.Properties.PrintProperty.GetCharacterCasing();

            eGoodsDescription.CharacterCasing = cc;
            TextEdit_regNumI.CharacterCasing = cc;
            eGoodsName.CharacterCasing = cc;

            // For these combo boxes the casing has to go on the editable TextBox inside their
            // template, so g_Loaded is reused with each combo box as sender and a null event
            // argument, which it never reads.
            g_Loaded(eGoodsName, null);
            g_Loaded(eManufacturer, null);
            g_Loaded(eTradeMark, null);
            g_Loaded(eGoodsMark, null);
            g_Loaded(eGoodsModel, null);

            // These editors expose CharacterCasing directly and need no template lookup.
            eGoodsMarking.CharacterCasing = cc;
            eSerialNumber.CharacterCasing = cc;
            eGoodsStandard.CharacterCasing = cc;
            eGoodsSort.CharacterCasing = cc;
            eWoodSortiment.CharacterCasing = cc;
            eWoodKind.CharacterCasing = cc;
            eDimensions.CharacterCasing = cc;
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Only DevExpress TextEdit senders are rewritten; a paste into any other sender goes
            // ahead unchanged.
            if (!(sender is DevExpress.Xpf.Editors.TextEdit))
                return;

            // A clipboard without Unicode text yields null, and the handler then returns without
            // replacing the pasted data.
            string text = (string)e.DataObject.GetData(DataFormats.UnicodeText);
            // An exception inside this block is swallowed, and e.DataObject keeps whatever it held
            // at that point, so the paste itself still runs.
            try
            {
                if (text == null)
                    return;

                // Вставка многострочного текста в одну строку
                DataObject data = new DataObject();
                // CRLF is replaced before the single characters so that each line break becomes
                // exactly one space: "A\r\nB\nC" becomes "A B C", not "A  B C".
                data.SetData(DataFormats.Text, text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' '));
                // Replacing e.DataObject makes the paste insert this new single-line text instead
                // of the clipboard content.
                e.DataObject = data;
            }
            catch
            {
            }
        }

        private void OnPasteSerialNumbers(object sender, DataObjectPastingEventArgs e)
        {
            if (!(sender is DevExpress.Xpf.Editors.TextEdit))
                return;

            // Reads from SourceDataObject, the data as it came from the clipboard, rather than
            // from e.DataObject.
            string text = (string)e.SourceDataObject.GetData(DataFormats.UnicodeText);
            try
            {
                if (text != null)
                {
                    // Normalising CRLF to LF first means the later split sees one separator per
                    // line break. Trim removes leading and trailing blank lines and spaces.
                    string source = text.Replace("\r\n", "\n").Trim();
                    // For whitespace-only clipboard text a warning is shown and the handler
                    // returns without replacing or cancelling the paste.
                    if (string.IsNullOrEmpty(source))
                    {
                        MessageBox.Show("Буфер обмена не содержит допустимых текстовых данных. Убедитесь, что вы скопировали данные и данные представлены в текстовом виде", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    // Comma-plus-space counts as a separator just like a line break. A bare comma
                    // with no space after it does not, so "A,B" stays one entry.
                    if (source.Contains(", "))
                    {
                        source = source.Replace(", ", "\n");
                    }

                    // Серийные номера через запятую
                    string joined = string.Join(", ", source.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => x.Trim())
                        .Where(x => x.Length > 0));

                    // Worked example: "A, B\r\n\r\n C" becomes "A, B\n\n C" at the normalisation
                    // step, then "A\nB\n\n C". Splitting drops the empty entry and trimming leaves
                    // "A", "B", "C", which are joined as "A, B, C".
                    if (string.IsNullOrEmpty(joined))
                        return;

                    DataObject data = new DataObject();
                    data.SetData(DataFormats.Text, joined);
                    e.DataObject = data;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs once per type, before any instance exists, so DataSourceProperty is registered
        /// before the first constructor touches it.
        /// </summary>
        static eGoodsGroupDescription()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsGroupDescription), typeof(eGoodsGroupDescription), metadata);
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataSource is rejected with an exception, so once assigned the property can
            // only be replaced by another description.
            if (e.NewValue == null)
            {
                throw new Exception("eGoodsGroupDescription.DataSource не может быть null.");
            }
            eGoodsGroupDescription thisControl = (eGoodsGroupDescription)sender;

            // The ListChanged handler moves from the old list to the new one, so only the
            // currently shown list drives DoUpdateComboBoxs and CalcGoodsName.
            if (e.OldValue is BrokerDataClasses.GoodsGroupDescription)
            {
                BrokerDataClasses.GoodsGroupDescription oldData = (BrokerDataClasses.GoodsGroupDescription)e.OldValue;
                oldData.List.ListChanged -= thisControl.List_ListChanged;
            }
            if (e.NewValue is BrokerDataClasses.GoodsGroupDescription)
            {
                BrokerDataClasses.GoodsGroupDescription newData = (BrokerDataClasses.GoodsGroupDescription)e.NewValue;
                newData.List.ListChanged += thisControl.List_ListChanged;

                // The change-manufacturer link is shown only when the item belongs to a GTD that
                // is not a list-goods document. For any other parent it stays collapsed.
                if (newData.MainObject.MainObject is BrokerDataClasses.GTD)
                {
                    BrokerDataClasses.GTD gtd1 = (BrokerDataClasses.GTD)newData.MainObject.MainObject;

                    if (gtd1.IsListGoodys)
                        thisControl.TextBlock_changeManufacturer.Visibility = Visibility.Collapsed;
                    else
                        thisControl.TextBlock_changeManufacturer.Visibility = Visibility.Visible;
                }
                else
                    thisControl.TextBlock_changeManufacturer.Visibility = Visibility.Collapsed;

                // GoodsDescription and IPORegistryNumber are bound two-way to the new description.
                // The registry number editor is enabled only while IsNotListGoody_Active is true.
                thisControl.eGoodsDescription.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("GoodsDescription") { Source = newData, Mode = BindingMode.TwoWay });
                thisControl.TextEdit_regNumI.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("IPORegistryNumber") { Source = newData, Mode = BindingMode.TwoWay });
                thisControl.TextEdit_regNumI.SetBinding(UIElement.IsEnabledProperty, new Binding("IsNotListGoody_Active") { Source = newData, Mode = BindingMode.OneWay });

                // The grid is pointed at the list before the blank row is added. The Add at 191
                // then raises ItemAdded, and the handler attached at 168 refreshes the combo boxes
                // with DataSource already holding newData.
                thisControl.grid.ItemsSource = newData.List;

                if (newData.List.Count == 0)
                {
                    GoodsGroupInformation row = new GoodsGroupInformation(newData.MainObject);
                    newData.List.Add(row);
                }

                // The list is guaranteed at least one row by the step above, so index 0 is always
                // present here.
                thisControl.grid.View.FocusedRow = newData.List[0];

                thisControl.CalcGoodsName();

                // When IsShowTnvedDescvr is false the description expander is collapsed. Otherwise
                // the TNVED code and calculation date come from the parent document, and G22 shows
                // its currency code.
                if (!newData.IsShowTnvedDescvr)
                {
                    thisControl.expanderDescriptionTnved.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // For a GTD the code is the goods item's g33. For a KTS2 it is GoodsTNVEDCode
                    // of the KTSGoody2, and any other parent throws.
                    if (((GoodsGroupDescription)e.NewValue).MainObject is GTDGoody)
                    {
                        GTDGoody gg = ((GoodsGroupDescription)e.NewValue).MainObject as GTDGoody;
                        string code;
                        DateTime docDate;

                        if (gg.MainObject is BrokerDataClasses.GTD)
                        {
                            BrokerDataClasses.GTD gtd = gg.MainObject as BrokerDataClasses.GTD;
                            code = gg.g33;
                            docDate = gtd.DateCalculate;

                            thisControl.G22.Text = gtd.g22.Currency.Code;
                        }
                        else if (gg.MainObject is KTS2)
                        {
                            KTS2 kts = gg.MainObject as KTS2;
                            code = ((KTSGoody2)newData.MainObject).GoodsTNVEDCode;
                            docDate = kts.DateCalculate;
                            
                            thisControl.G22.Text = kts.G22.Currency.Code;
                        }
                        else
                        {
                            throw new Exception("Не определен объект MainObject в eGoodsDescription");
                        }

                        // Dictionary 7 is requested for the document's calculation date and cast
                        // to sprTnved. Its name for the 10-digit code fills the description box.
                        BrokerDataClasses.Spr.sprTnved spr = (BrokerDataClasses.Spr.sprTnved)AppData.Dictionarys.GetDictionary(7, docDate);

                        thisControl.textBlockTnvedDescription.Text = spr.GetNameByCode10(code);
                    }
                    else if (((GoodsGroupDescription)e.NewValue).MainObject is StatementDTGoody)
                    {
                        StatementDTGoody gg = ((GoodsGroupDescription)e.NewValue).MainObject as StatementDTGoody;
                        string code;
                        DateTime docDate;

                        if (gg.MainObject is StatementDT)
                        {
                            StatementDT gtd = gg.MainObject as StatementDT;
                            code = gg.g33;
                            docDate = gtd.DateCalculate;

                            thisControl.G22.Text = gtd.g22.Currency.Code;
                        }
                        else
                        {
                            throw new Exception("Не определен объект MainObject в eGoodsDescription");
                        }

                        BrokerDataClasses.Spr.sprTnved spr = (BrokerDataClasses.Spr.sprTnved)AppData.Dictionarys.GetDictionary(7, docDate);

                        thisControl.textBlockTnvedDescription.Text = spr.GetNameByCode10(code);
                    }
                }
            }
            else
            {
                throw new Exception("eGoodsGroupDescription.DataSource не поддерживает типданных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Only ItemAdded and ItemDeleted refresh the suggestion lists. Any other notification,
        /// such as an edited row, leaves them as they are until the next add, delete or
        /// focus-driven rebuild.
        /// </summary>
        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                    {
                        this.DoUpdateComboBoxs();
                        this.CalcGoodsName();
                        break;
                    }
            }
        }

        public void SortControls(string tnved)
        {
        }

        /// <summary>
        /// Maps a display position to its panel. Position 0 is always the goods-name panel, and the
        /// other positions are compared against each GoodsInfoOrder field in the order below, with
        /// the first match winning. Example: with TradeMark == 2 and no earlier field equal to 2,
        /// GetPanel(2, gio) returns pnlTradeMark. An index that no field matches returns null.
        /// </summary>
        private Canvas GetPanel(int index, GoodsInfoOrder gio)
        {
            if (index == 0) return this.pnlGoodsName;
            if (gio.Manufacturer == index) return this.pnlManufacturer;
            if (gio.GoodsModel == index) return this.pnlGoodsModel;
            if (gio.TradeMark == index) return this.pnlTradeMark;
            if (gio.GoodsMark == index) return this.pnlGoodsMark;
            if (gio.GoodsMarking == index) return this.pnlGoodsMarking;
            if (gio.GoodsStandard == index) return this.pnlGoodsStandard;
            if (gio.GoodsSort == index) return this.pnlGoodsSort;
            if (gio.WoodSortiment == index) return this.pnlWoodSortiment;
            if (gio.Dimensions == index) return this.pnlDimensions;
            if (gio.Quantity == index) return pnlQuantity;
            if (gio.WoodKind == index) return pnlWoodKind;
            return null;
        }

        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            // NumRow is an unbound column, so its value is computed here. The row handle reflects
            // the grid's current sort order, and adding 1 makes it 1-based: a list row sorted to
            // the top shows 1 whatever its list index.
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = this.grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Fills a combo box with the trimmed, case-insensitively distinct values of the named
        /// string property across all rows, read by reflection. Example: "Acme ", "ACME" and ""
        /// yield one item, "Acme", because the first spelling is kept. A row type lacking the
        /// property throws.
        /// </summary>
        private static void UpdateComboBox(ComboBox combo, string property, GoodsGroupDescription data)
        {
#pragma warning disable CS0618 // Тип или член устарел
            TextBox tb = combo.Template.FindName("PART_EditableTextBox", combo) as TextBox;
#pragma warning restore CS0618 // Тип или член устарел
            if (tb != null)
            {
                // Forces upper case on the editable part regardless of the print setting.
                // Whichever runs last, this method, g_Loaded or an UpdateComboBox* method, decides
                // the casing of these combo boxes.
                tb.CharacterCasing = CharacterCasing.Upper;
            }

            combo.Items.Clear();
            for (int i = 0; i < data.List.Count; i++)
            {
                PropertyInfo pi = data.List[i].GetType().GetProperty(property);
                // The property is looked up on each row's runtime type, so the check is repeated
                // for every row.
                if (pi == null)
                {
                    throw new Exception("Не найдено свойство \"" + property + "\"");
                }
                string value = pi.GetValue(data.List[i], null) as string;
                if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                {
                    value= value.Trim();
                    bool f = false;
                    for (int j = 0; j < combo.Items.Count; j++)
                    {
                        if (combo.Items[j].ToString().ToUpper() == value.ToUpper())
                        {
                            f = true;
                            break;
                        }
                    }
                    if (!f)
                    {
                        combo.Items.Add(value);
                    }
                }
            }
        }
        /// <summary>
        /// Applies the print-setting casing to the inner editable TextBox of one of five combo
        /// boxes, chosen by comparing sender. Any other sender does nothing, and a template without
        /// that part is skipped by the null checks.
        /// </summary>
        private void g_Loaded(object sender, RoutedEventArgs e)
        {
            CharacterCasing cc = AppData.Properties.PrintProperty.GetCharacterCasing();
            if (sender == eGoodsName)
            {
#pragma warning disable CS0618 // Тип или член устарел
                TextBox tb = eGoodsName.Template.FindName("PART_EditableTextBox", eGoodsName) as TextBox;
#pragma warning restore CS0618 // Тип или член устарел
                if (tb != null)
                {
                    tb.CharacterCasing = cc;
                }
            }
            else
            if (sender == eManufacturer)
            {
#pragma warning disable CS0618 // Тип или член устарел
                TextBox tb = eManufacturer.Template.FindName("PART_EditableTextBox", eManufacturer) as TextBox;
#pragma warning restore CS0618 // Тип или член устарел
                if (tb != null)
                {
                    tb.CharacterCasing = cc;
                }
            }
            else
            if (sender == eTradeMark)
            {
#pragma warning disable CS0618 // Тип или член устарел
                TextBox tb = eTradeMark.Template.FindName("PART_EditableTextBox", eTradeMark) as TextBox;
#pragma warning restore CS0618 // Тип или член устарел
                if (tb != null)
                {
                    tb.CharacterCasing = cc;
                }
            }
            else
            if (sender == eGoodsMark)
            {
#pragma warning disable CS0618 // Тип или член устарел
                TextBox tb = eGoodsMark.Template.FindName("PART_EditableTextBox", eGoodsMark) as TextBox;
#pragma warning restore CS0618 // Тип или член устарел
                if (tb != null)
                {
                    tb.CharacterCasing = cc;
                }
            }
            else
            if (sender == eGoodsModel)
            {
#pragma warning disable CS0618 // Тип или член устарел
                TextBox tb = eGoodsModel.Template.FindName("PART_EditableTextBox", eGoodsModel) as TextBox;
#pragma warning restore CS0618 // Тип или член устарел
                if (tb != null)
                {
                    tb.CharacterCasing = cc;
                }
            }
        }

        /// <summary>
        /// Rebuilds three suggestion lists from the rows of this description only. The trade mark
        /// and goods mark lists are rebuilt again on focus from the whole GTD, so their contents
        /// depend on which refresh ran last.
        /// </summary>
        private void DoUpdateComboBoxs()
        {
            UpdateComboBox(eTradeMark, "TradeMark", DataSource);
            UpdateComboBox(eGoodsMark, "GoodsMark", DataSource);
            UpdateComboBox(eGoodsModel, "GoodsModel", DataSource);
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The warning check runs only when rows already exist and the parent is a GTD with
            // regime code "40" and export direction. The message is informational, and the row is
            // added either way.
            if (DataSource.List.Count > 0)
            {
                BrokerDataClasses.GTD gtd = this.DataSource?.MainObject?.MainObject as BrokerDataClasses.GTD;
                if (gtd != null && gtd.Regime.RegimeCode == "40" && gtd.Regime.Direction == Direction.Export)
                {
                    GTDGoody goody = (GTDGoody)this.DataSource?.MainObject;
                    
                    // NonTarifRegulation.IsCodeInApp1 is given the item's g33 code and the GTD's
                    // calculation date.
                    if (NonTarifRegulation.IsCodeInApp1(goody?.g33, gtd.DateCalculate))
                    {
                        MessageBox.Show("Товар подпадает под действие приложения № 1", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }

            GoodsGroupInformation row = new GoodsGroupInformation(this.DataSource.MainObject);
            // With the copy box ticked, the new row takes GoodsName and RKTNVED from the last row
            // in the list, not from the focused one.
            if (this.chkCopyPrecedingName.IsChecked == true && DataSource.List.Count > 0)
            {
                row.GoodsName = DataSource.List[DataSource.List.Count - 1].GoodsName;
                row.RKTNVED = DataSource.List[DataSource.List.Count - 1].RKTNVED;
            }
            // Adding raises ItemAdded, so List_ListChanged refreshes the combo boxes and the
            // goods-name picker.
            this.DataSource.List.Add(row);

            this.view.FocusedRow = row;

            // Keyboard focus moves to the name editor so the user can type into the new row at
            // once.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eGoodsName);
        }
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = this.grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Removal happens only after a Yes answer and raises ItemDeleted, which refreshes the
            // suggestion lists.
            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                this.DataSource.List.Remove(row);
                // When the last row is removed, a blank row is put back and focused, so the grid
                // and the row editors still have a row to show.
                if (this.DataSource.List.Count == 0)
                {
                    this.DataSource.List.Add(new GoodsGroupInformation(this.DataSource.MainObject));
                    this.view.FocusedRow = this.DataSource.List[0];
                }
            }
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = this.grid.GetFocusedRow() as GoodsGroupInformation;

            // With an empty list nothing is asked or changed.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // After clearing, one blank row is put back and the refreshes are run directly
                    // here rather than left to List_ListChanged.
                    this.DataSource.List.Clear();
                    this.DataSource.List.Add(new GoodsGroupInformation(this.DataSource.MainObject));
                    this.view.FocusedRow = this.DataSource.List[0];
                    this.DoUpdateComboBoxs();
                    this.CalcGoodsName();
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Leaving with a focused row whose IsEmpty is true removes that row, so an untouched
            // new row is not kept.
            GoodsGroupInformation row = this.grid.View.FocusedRow as GoodsGroupInformation;
            // Если выбрана новая запись и ничего не введено...
            if (row != null && row.IsEmpty)
            {
                this.DataSource.List.Remove(row);
            }

            ((LayerManager)this.Tag).BackLayer((int)this.GetValue(Panel.ZIndexProperty));

            ((LayerManager)this.Tag).LastLayerTypeName = "";
        }

        /// <summary>
        /// Opens dictionary 2 for the document date from GTDService.GetDocumentDate, targeting the
        /// focused row's Unit. Its arguments are never read, so the F2 and double-click handlers
        /// call it with nulls.
        /// </summary>
        private void linkCodeEdIzm_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = this.grid.GetFocusedRow() as GoodsGroupInformation;
            if (row != null)
            {
                DateTime date = GTDService.GetDocumentDate(this.DataSource);
                BaseDict.BaseDictionary kindsEdIzm = AppData.Dictionarys.GetDictionary(2, date);
                kindsEdIzm.Exec(row.Unit, null);
            }
        }


        #region Предопределенная печать
        /// <summary>
        /// Each Loaded handler in this region stores the Canvas that raised the event in the panel
        /// field read by GetPanel, then calls SortControls with the goods item's TNVED code.
        /// </summary>
        private void pnlGoodsName_Loaded(object sender, RoutedEventArgs e)
        {

            this.pnlGoodsName = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlTradeMark_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlTradeMark = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlGoodsMark_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlGoodsMark = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlGoodsMarking_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlGoodsMarking = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlGoodsStandard_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlGoodsStandard = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlGoodsSort_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlGoodsSort = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlWoodSortiment_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlWoodSortiment = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlWoodKind_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlWoodKind = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlDimensions_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlDimensions = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        private void pnlQuantity_Loaded(object sender, RoutedEventArgs e)
        {
            pnlQuantity = (Canvas)sender;
            this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
        }

        /// <summary>
        /// This handler, like grid1_Loaded, accepts both GTDGoody and KTSGoody2, taking the code
        /// from g33 or GoodsTNVEDCode. For any other type only the panel field is stored.
        /// </summary>
        private void pnlManufacturer_Loaded(object sender, RoutedEventArgs e)
        {
            this.pnlManufacturer = (Canvas)sender;
            if (this.DataSource.MainObject is GTDGoody)
                this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
            else
            if (this.DataSource.MainObject is KTSGoody2)
                this.SortControls(((KTSGoody2)this.DataSource.MainObject).GoodsTNVEDCode);
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {

        }

        private void grid1_Loaded(object sender, RoutedEventArgs e)
        {
            this.gridDef = (Grid)sender;
            if (this.DataSource.MainObject is GTDGoody)
                this.SortControls(((GTDGoody)this.DataSource.MainObject).g33);
            else
            if (this.DataSource.MainObject is KTSGoody2)
                this.SortControls(((KTSGoody2)this.DataSource.MainObject).GoodsTNVEDCode);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the print-setting subscription taken in the constructor, so the shared
            // settings object stops calling into this control.
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
            if (this.DataSource.MainObject is GTDGoody)
            {
                GTDGoody gtdGoody = (GTDGoody)this.DataSource.MainObject as GTDGoody;
                // The write-back runs only for a GTD goods item with at least one row. The field
                // order is saved from the last row, keyed by the item's g33 code, and only when
                // that code is not empty.
                if (this.DataSource.List.Count > 0)
                {
                    string tnved = gtdGoody.g33;
                    if (!string.IsNullOrEmpty(tnved))
                    {
                        GoodsInfoOrder order = AppData.TnvedGoodsInfoOrder.GetGoodsInfoOrder(tnved);
                        order.Save(this.DataSource.List[this.DataSource.List.Count - 1]);
                    }

                    // Example: rows costing 100.50 and 200 sum to 300.50, which becomes
                    // OriginalInvoiceCost. g42.Count is set to it only if it is still 0, so an
                    // existing 250 stays. A zero sum changes nothing.
                    decimal sum = this.DataSource.List.Sum(s => s.OriginalInvoiceCost);

                    if (sum != 0)
                    {
                        gtdGoody.OriginalInvoiceCost = sum;

                        if (gtdGoody.g42.Count == 0)
                            gtdGoody.g42.Count = gtdGoody.OriginalInvoiceCost;
                    }
                }
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Enter moves focus back and returns at once, so the plain-Enter branch below
            // cannot move it forward again.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    // Broker.Utils.RefreshBinding is called on the sender before focus leaves it.
                    Broker.Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Plain Enter moves focus to the next element. Marking the key handled stops the
                // editor from also processing it.
                Broker.Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            if (e.Key == Key.F2)
            {
                // F2 opens the unit dictionary only from the unit code or unit name editor, and it
                // is not marked handled.
                if (sender == this.eCodeEdIzm || sender == this.eNameEdIzm)
                {
                    this.linkCodeEdIzm_Click(null, null);
                }
            }
        }

        private void eGoodsName_KeyDown_1(object sender, KeyEventArgs e)
        {
        }

        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking either unit editor opens the same unit dictionary as F2.
            if (sender == this.eCodeEdIzm || sender == this.eNameEdIzm)
            {
                this.linkCodeEdIzm_Click(null, null);
            }
        }

        /// <summary>
        /// On Enter, once a quantity has been typed and the unit code is still empty, the unit
        /// dictionary opens before focus moves on. Shift is not checked here, so Shift+Enter also
        /// moves forward.
        /// </summary>
        private void ClassKeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Broker.Utils.RefreshBinding(sender);

                if ((!string.IsNullOrEmpty(eQuantity.Text)) && (string.IsNullOrEmpty(eCodeEdIzm.Text)))
                {
                    this.linkCodeEdIzm_Click(null, null);
                }

                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void eGoodsName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void eGoodsName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The combo box's automation children are used to reach its inner TextBox. The length
            // limit is set only when the single child is a TextBoxAutomationPeer, and it is
            // re-applied on every focus.
            ComboBoxAutomationPeer combopeer = new ComboBoxAutomationPeer((ComboBox)sender);
            System.Collections.Generic.List<AutomationPeer> childrenPeers = combopeer.GetChildren();

            if (childrenPeers != null && childrenPeers.Count == 1 && childrenPeers[0] is TextBoxAutomationPeer)
            {
                TextBox tb = (TextBox)((TextBoxAutomationPeer)childrenPeers[0]).Owner;
                tb.MaxLength = 1250;
            }
        }

        /// <summary>
        /// Limits input to 150 characters, then rebuilds the trade mark suggestions from every
        /// goods item of the GTD.
        /// </summary>
        private void eTradeMark_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBoxAutomationPeer combopeer = new ComboBoxAutomationPeer((ComboBox)sender);
            System.Collections.Generic.List<AutomationPeer> childrenPeers = combopeer.GetChildren();

            if (childrenPeers != null && childrenPeers.Count == 1 && childrenPeers[0] is TextBoxAutomationPeer)
            {
                TextBox tb = (TextBox)((TextBoxAutomationPeer)childrenPeers[0]).Owner;
                tb.MaxLength = 150;
            }
            this.UpdateComboBoxTradeMark();
        }

        /// <summary>
        /// Limits input to 50 characters and rebuilds the goods mark suggestions from the whole
        /// GTD.
        /// </summary>
        private void eGoodsMark_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBoxAutomationPeer combopeer = new ComboBoxAutomationPeer((ComboBox)sender);
            System.Collections.Generic.List<AutomationPeer> childrenPeers = combopeer.GetChildren();

            if (childrenPeers != null && childrenPeers.Count == 1 && childrenPeers[0] is TextBoxAutomationPeer)
            {
                TextBox tb = (TextBox)((TextBoxAutomationPeer)childrenPeers[0]).Owner;
                tb.MaxLength = 50;
            }
            this.UpdateComboBoxGoodsMark();
        }

        /// <summary>
        /// Limits input to 50 characters. The model list is not rebuilt here; DoUpdateComboBoxs
        /// fills it from this description's rows.
        /// </summary>
        private void eGoodsModel_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBoxAutomationPeer combopeer = new ComboBoxAutomationPeer((ComboBox)sender);
            System.Collections.Generic.List<AutomationPeer> childrenPeers = combopeer.GetChildren();

            if (childrenPeers != null && childrenPeers.Count == 1 && childrenPeers[0] is TextBoxAutomationPeer)
            {
                TextBox tb = (TextBox)((TextBoxAutomationPeer)childrenPeers[0]).Owner;
                tb.MaxLength = 50;
            }
        }

        /// <summary>
        /// Requires a ComboBox sender, limits its text to 150 characters and rebuilds the
        /// manufacturer suggestions from the whole GTD.
        /// </summary>
        private void eGoodsName_GotFocus_1(object sender, RoutedEventArgs e)
        {
            ComboBoxAutomationPeer combopeer = new ComboBoxAutomationPeer((ComboBox)sender);
            System.Collections.Generic.List<AutomationPeer> childrenPeers = combopeer.GetChildren();

            if (childrenPeers != null && childrenPeers.Count == 1 && childrenPeers[0] is TextBoxAutomationPeer)
            {
                TextBox tb = (TextBox)((TextBoxAutomationPeer)childrenPeers[0]).Owner;
                tb.MaxLength = 150;
            }
            this.UpdateComboBoxManufacturer();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The import dialog is modal, works on this DataSource and is owned by the
            // LayerManager's window. Afterwards CalcGoodsName rebuilds the name picker whatever
            // the dialog result.
            DlgImportToG31 dlg = new DlgImportToG31(this.DataSource);
            dlg.Owner = ((LayerManager)this.Tag).Owner;
            dlg.ShowDialog();
            this.CalcGoodsName();
        }

        /// <summary>
        /// Lists each distinct non-empty GoodsName once, wrapped in a ComboBoxItem. Unlike
        /// UpdateComboBox, names are neither trimmed nor compared case-insensitively, so "Bolt" and
        /// "bolt" both appear.
        /// </summary>
        private void CalcGoodsName()
        {
            cbGoodsName.Items.Clear();

            for (int i = 0; i < DataSource.List.Count; i++)
            {
                if (!String.IsNullOrEmpty(DataSource.List[i].GoodsName))
                {
                    bool alreadyPresent = false;

                    for (int j = 0; j < cbGoodsName.Items.Count; j++)
                    {
                        string strItem = (((ComboBoxItem)cbGoodsName.Items[j]).Content as string);
                        if (DataSource.List[i].GoodsName == strItem)
                        {
                            alreadyPresent = true;
                            break;
                        }
                    }
                    if (!alreadyPresent)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = DataSource.List[i].GoodsName;
                        cbGoodsName.Items.Add(item);
                    }
                }
            }
        }

        private void cbGoodsName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the picked name into the focused row. When Items.Clear in CalcGoodsName drops
            // the selection, SelectedItem is null and nothing is written.
            GoodsGroupInformation row = this.view.FocusedRow as GoodsGroupInformation;
            if (row != null)
            {
                ComboBoxItem item = this.cbGoodsName.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    row.GoodsName = item.Content as string;
                }
            }
        }

        private void bTable_Click(object sender, RoutedEventArgs e)
        {
            // The table window gets the same DataSource object, not a copy made here, and is shown
            // modally.
            GoodsDescriptionWindow window = new GoodsDescriptionWindow();
            window.DataSource = this.DataSource;
            window.ShowDialog();
        }
        private void linkRKTnved_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = this.grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }
            DateTime date;
            // The calculation date comes from a GTD or KTS2 parent. Any other parent, or a missing
            // goods item, ends the click without opening anything.
            if (this.DataSource.MainObject != null)
            {
                if (this.DataSource.MainObject.MainObject is BrokerDataClasses.GTD)
                {
                    BrokerDataClasses.GTD gtd = this.DataSource.MainObject.MainObject as BrokerDataClasses.GTD;
                    date = gtd.DateCalculate;
                }
                else
                if (this.DataSource.MainObject.MainObject is KTS2)
                {
                    KTS2 gtd = this.DataSource.MainObject.MainObject as KTS2;
                    date = gtd.DateCalculate;
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
            BaseDict.BaseDictionary spr = AppData.Dictionarys.GetDictionary(7, date);

            // The window from dictionary 7 is configured as a dlgTnvedTree with MinLength 10,
            // preselecting the code currently in eRKTnved, and the choice is applied to the
            // focused row.
            BaseDict.BaseDictWindow window = spr.NewWindow();
            (window as dlgTnvedTree).MinLength = 10;
            (window as dlgTnvedTree).CodeToSelect = this.eRKTnved.Text;
            spr.ExecWindowed(row, window, false);
        }

        private void expanderDescriptionTnved_Expanded(object sender, RoutedEventArgs e)
        {
            // Every toggle of the expander is persisted immediately, so the next control opens in
            // the same state.
            SaveStateExpanderTnved();
        }

        private void expanderDescriptionTnved_Collapsed(object sender, RoutedEventArgs e)
        {
            SaveStateExpanderTnved();
        }
        private void SaveStateExpanderTnved()
        {
            // The state is written with PropertiesData and saved at once. LoadStateExpanderTnved
            // reads it back through AppData.Properties.G31Property.
            PropertiesData.SetValue(Property._PropertiesEnum.G31ExpandDescriptionTnved, expanderDescriptionTnved.IsExpanded);
            PropertiesData.Save();
        }
        private void LoadStateExpanderTnved()
        {
            // The handlers are detached while IsExpanded is restored, so restoring does not
            // trigger a save. Removing them first also leaves exactly one subscription afterwards,
            // even if they were already attached.
            this.expanderDescriptionTnved.Expanded -= new RoutedEventHandler(this.expanderDescriptionTnved_Expanded);
            this.expanderDescriptionTnved.Collapsed -= new RoutedEventHandler(this.expanderDescriptionTnved_Collapsed);

            this.expanderDescriptionTnved.IsExpanded = AppData.Properties.G31Property.G31ExpandDescriptionTnved;

            this.expanderDescriptionTnved.Expanded += new RoutedEventHandler(this.expanderDescriptionTnved_Expanded);
            this.expanderDescriptionTnved.Collapsed += new RoutedEventHandler(this.expanderDescriptionTnved_Collapsed);
        }

        /// <summary>
        /// Builds manufacturer suggestions from every row of every goods item in both gtd.Goodys
        /// and gtd.ListGoodys. Outside a GTD goods item the list is simply left empty after the
        /// Clear.
        /// </summary>
        private void UpdateComboBoxManufacturer()
        {
            #pragma warning disable CS0618 // Тип или член устарел
            TextBox tb = this.eManufacturer.Template.FindName("PART_EditableTextBox", this.eManufacturer) as TextBox;
            #pragma warning restore CS0618 // Тип или член устарел
            if(tb !=null)
            tb.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();

            this.eManufacturer.Items.Clear();

            GTDGoody goody = this.DataSource as GoodsGroupDescription != null 
                ? this.DataSource.MainObject as GTDGoody : null;
            if (goody == null)
                return;
            BrokerDataClasses.GTD gtd = goody.MainObject as BrokerDataClasses.GTD;
            if (gtd == null)
                return;

            List<string> allManufacturers = new List<string>();

            foreach (GTDGoody goodyTmp in gtd.Goodys)
            {
                foreach (GoodsGroupInformation goodyInfoTmp in goodyTmp.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(goodyInfoTmp.Manufacturer))
                    {
                        allManufacturers.Add(goodyInfoTmp.Manufacturer.Trim());
                    }
                }
            }
            foreach (GTDGoody goodyTmp in gtd.ListGoodys)
            {
                foreach (GoodsGroupInformation goodyInfoTmp in goodyTmp.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(goodyInfoTmp.Manufacturer))
                    {
                        allManufacturers.Add(goodyInfoTmp.Manufacturer.Trim());
                    }
                }
            }
            // Distinct on strings compares case-sensitively, so "ACME" and "Acme" both remain. A
            // whitespace-only value such as " " passes the first check, is trimmed to "" and is
            // dropped by the empty check below.
            IEnumerable<string> distinct = allManufacturers.Distinct();
            foreach (string c in distinct)
            {
                if (!string.IsNullOrEmpty(c))
                {
                    this.eManufacturer.Items.Add(c);
                }
            }
        }

        /// <summary>
        /// Same collection as UpdateComboBoxManufacturer, applied to TradeMark values across the
        /// whole GTD.
        /// </summary>
        private void UpdateComboBoxTradeMark()
        {
            #pragma warning disable CS0618 // Тип или член устарел
            TextBox tb = this.eTradeMark.Template.FindName("PART_EditableTextBox", this.eTradeMark) as TextBox;
            #pragma warning restore CS0618 // Тип или член устарел
            if (tb != null)
                tb.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();

            this.eTradeMark.Items.Clear();

            GTDGoody goody = this.DataSource as GoodsGroupDescription != null 
                ? this.DataSource.MainObject as GTDGoody : null;
            if (goody == null)
                return;
            BrokerDataClasses.GTD gtd = goody.MainObject as BrokerDataClasses.GTD;
            if (gtd == null)
                return;

            List<string> allTradeMarks = new List<string>();

            foreach (GTDGoody goodyTmp in gtd.Goodys)
            {
                foreach (GoodsGroupInformation goodyInfoTmp in goodyTmp.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(goodyInfoTmp.TradeMark))
                    {
                        allTradeMarks.Add(goodyInfoTmp.TradeMark.Trim());
                    }
                }
            }
            foreach (GTDGoody goodyTmp in gtd.ListGoodys)
            {
                foreach (GoodsGroupInformation goodyInfoTmp in goodyTmp.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(goodyInfoTmp.TradeMark))
                    {
                        allTradeMarks.Add(goodyInfoTmp.TradeMark.Trim());
                    }
                }
            }
            IEnumerable<string> distinct = allTradeMarks.Distinct();
            foreach (string c in distinct)
            {
                if (!string.IsNullOrEmpty(c))
                {
                    this.eTradeMark.Items.Add(c);
                }
            }
        }

        /// <summary>
        /// Same collection as UpdateComboBoxManufacturer, applied to GoodsMark values across the
        /// whole GTD.
        /// </summary>
        private void UpdateComboBoxGoodsMark()
        {
            #pragma warning disable CS0618 // Тип или член устарел
            TextBox tb = this.eGoodsMark.Template.FindName("PART_EditableTextBox", this.eGoodsMark) as TextBox;
            #pragma warning restore CS0618 // Тип или член устарел
            if (tb != null)
                tb.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();

            this.eGoodsMark.Items.Clear();

            GTDGoody goody = this.DataSource as GoodsGroupDescription != null
                ? this.DataSource.MainObject as GTDGoody : null;
            if (goody == null)
                return;
            BrokerDataClasses.GTD gtd = goody.MainObject as BrokerDataClasses.GTD;
            if (gtd == null)
                return;

            List<string> allGoodsMark = new List<string>();

            foreach (GTDGoody goodyTmp in gtd.Goodys)
            {
                foreach (GoodsGroupInformation goodyInfoTmp in goodyTmp.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(goodyInfoTmp.GoodsMark))
                    {
                        allGoodsMark.Add(goodyInfoTmp.GoodsMark.Trim());
                    }
                }
            }
            foreach (GTDGoody goodyTmp in gtd.ListGoodys)
            {
                foreach (GoodsGroupInformation goodyInfoTmp in goodyTmp.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(goodyInfoTmp.GoodsMark))
                    {
                        allGoodsMark.Add(goodyInfoTmp.GoodsMark.Trim());
                    }
                }
            }
            IEnumerable<string> distinct = allGoodsMark.Distinct();
            foreach (string c in distinct)
            {
                if (!string.IsNullOrEmpty(c))
                {
                    this.eGoodsMark.Items.Add(c);
                }
            }
        }
        private void TNVEDNAME_copy_menuclick(object sender, RoutedEventArgs e)
        {
            RichTextBox tmp = textBlockTnvedDescription;

            if (tmp != null && tmp.Document != null)
            {
                // The whole description is selected and copied to the clipboard, and the selection
                // is left in place.
                tmp.SelectAll();
                tmp.Copy();
            }
        }

        private void ManufacturerChange_hypclick(object sender, RoutedEventArgs e)
        {
            // Works on the first selected grid row.
            var rw = view.SelectedRows[0];

            GoodsGroupInformation ggi = rw as GoodsGroupInformation;

            if (ggi != null)
            {
                G31_1_Manufavturer_change_win twin = new G31_1_Manufavturer_change_win();
                twin.TextEdit_old.Text = ggi.Manufacturer;
                twin.TextEdit_new.Text = ggi.Manufacturer;

                twin.ShowDialog();

                // Renaming happens only after OK, with a non-empty new value that differs from the
                // row's current manufacturer.
                if (twin.DialogResult == true && !string.IsNullOrEmpty(twin.TextEdit_new.Text) && ggi.Manufacturer != twin.TextEdit_new.Text)
                {
                    BrokerDataClasses.GTD gt = this.DataSource.MainObject.MainObject as BrokerDataClasses.GTD;

                    if (gt != null)
                    {
                        // Every row in gtd.Goodys whose Manufacturer exactly equals the dialog's
                        // old text is renamed. Example: renaming "ACME" to "Acme Ltd" changes all
                        // "ACME" rows but not "Acme". Rows under ListGoodys are not visited.
                        foreach (var r in gt.Goodys.SelectMany(s => s.g31.GoodsGroupDescription.List).Where(s=>s.Manufacturer == twin.TextEdit_old.Text))
                        {
                            r.Manufacturer = twin.TextEdit_new.Text;
                        }
                    }
                }
            }
        }

        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = this.grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }
            // Example: a focused row at index 2 trades places with index 1 and stays focused at
            // its new position 1. A row already at index 0 is left as is.
            int index = DataSource.List.IndexOf(row);
            if (index > 0)
            {
                DataSource.List[index] = DataSource.List[index - 1];
                DataSource.List[index - 1] = row;

                // FocusedRow is cleared first so that setting it to the same row object is a real
                // change for the grid.
                this.view.FocusedRow = null;
                this.view.FocusedRow = DataSource.List[index - 1];
            }
        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = this.grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }
            int index = DataSource.List.IndexOf(row);
            // The last row cannot move down. Otherwise the swap and the focus reset mirror
            // bUp_Click.
            if (index < DataSource.List.Count - 1)
            {
                DataSource.List[index] = DataSource.List[index +1];
                DataSource.List[index + 1] = row;

                this.view.FocusedRow = null;
                this.view.FocusedRow = DataSource.List[index + 1];
            }
        }
    }
}
