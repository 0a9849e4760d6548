/*
 * Edits a GoodsGroupDescription, which is a list of GoodsGroupInformation rows shown in a grid
 * plus one shared goods description, for customs goods records. When DataSource is set,
 * DataSourceChanged binds the editors and makes sure the list has at least one row. It also fills
 * the TNVED name and sets column visibility from the parent document type. The Add, Delete, Delete
 * all, Up and Down buttons change that same list and then rebuild the value-suggestion combo boxes
 * from it. Hyperlink handlers open dictionaries for the document date. Character casing follows
 * the global print settings, and on unload the user may be asked to recalculate column 47 if
 * engine volumes changed.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using BrokerDataClasses.Spr;
using BrokerDataClasses.R2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;


namespace Broker.GTD.R2.G31Components
{
    public partial class eAvtoGoodsGroupDescription_r2 : System.Windows.Controls.UserControl
    {

        #region public Dependency Property
        /// <summary>
        /// Every change goes through DataSourceChanged. That callback throws on null or on any type
        /// other than GoodsGroupDescription, moves the ListChanged subscription from the old list
        /// to the new one, binds the editors and guarantees that the list has at least one row.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource",
           typeof(GoodsGroupDescription),
           typeof(eAvtoGoodsGroupDescription_r2),
           new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));

        /// <summary>
        /// Defaults to Normal. SetCharacterCasing replaces the value from the print settings in the
        /// constructor and again whenever AllowLowerCase changes.
        /// </summary>
        public static DependencyProperty CharacterCasingProperty = DependencyProperty.Register("CharacterCasing",
            typeof(System.Windows.Controls.CharacterCasing),
            typeof(eAvtoGoodsGroupDescription_r2),
            new PropertyMetadata(CharacterCasing.Normal));

        public System.Windows.Input.ICommand ChooseUnitsCommand { get; }

        public System.Windows.Input.ICommand ChooseCurrencyCommand { get; }

        #endregion
        public CharacterCasing CharacterCasing
        {
            get
            {
                return (CharacterCasing)GetValue(CharacterCasingProperty);
            }
            set
            {
                SetValue(CharacterCasingProperty, value);
            }
        }

        /// <summary>
        /// Setting this runs DataSourceChanged, so assigning null throws there. Before the first
        /// assignment the getter returns null, which the handlers that use the ?. operator allow
        /// for.
        /// </summary>
        public GoodsGroupDescription DataSource
        {
            get { return GetValue(DataSourceProperty) as GoodsGroupDescription; }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// InitializeComponent must run first because LoadStateExpanderTnved and SetCharacterCasing
        /// use named elements it creates. The handler is attached to a print-settings object
        /// reached through AppData, so it is removed again in Unloaded; otherwise that object would
        /// keep a reference to this control.
        /// </summary>
        public eAvtoGoodsGroupDescription_r2()
        {
            InitializeComponent();
            LoadStateExpanderTnved();

            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
            // Applies the current print-settings casing straight away, before any AllowLowerCase
            // change event arrives.
            SetCharacterCasing();


            // The print-settings handler is removed before any DataSource check, so it is detached
            // even when no data was ever bound.
            this.Unloaded += (sender, args) =>
            {
                AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;

                if (DataSource == null) return;
                //при закрытии карточки, проверяем, если объем ДВС по записи изменен, то пересчитать 47 графу
                var gtd1 = DataSource.MainObject as GTDGoody;
                if (gtd1 == null) return;
                // A row counts only when its flag is set and its stored old volume differs from
                // the current EngineVolumeMeasure. For example, flag true with old 1500 and
                // current 1600 triggers the prompt, while flag true with old equal to current does
                // not. When no row qualifies, the flags are left as they are.
                if (DataSource.List.Any(s => s.EngineVolume_havechanged && s.old_EngineVolume_r2 != s.GoodsGroupInformation_r2_Additons.EngineVolumeMeasure))
                {
                    // The parent of the goods item decides which document's AutoCalcG47 switch is
                    // checked: a GTD first, otherwise a KTS2. With the switch off there, no prompt
                    // is shown.
                    var gtd = gtd1.MainObject as BrokerDataClasses.GTD;
                    if (gtd != null && gtd.AutoCalcG47)
                    {
                        if (System.Windows.MessageBox.Show("Пересчитать 47 графу?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // G47RecalcRouting.UseNewMechanism chooses between RequestG47Recalc
                            // and a direct CalcG47Lines(true). The KTS2 branch below makes the
                            // same choice.
                            if (G47RecalcRouting.UseNewMechanism)
                            {
                                gtd1.RequestG47Recalc();
                            }
                            else
                            {
                                gtd1.CalcG47Lines(true);
                            }
                        }
                    }
                    else
                    {
                        var kts = gtd1.MainObject as BrokerDataClasses.KTS.KTS2;
                        if (kts != null && kts.AutoCalcG47)
                        {
                            if (System.Windows.MessageBox.Show("Пересчитать 47 графу?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                if (G47RecalcRouting.UseNewMechanism)
                                {
                                    gtd1.RequestG47Recalc();
                                }
                                else
                                {
                                    gtd1.CalcG47Lines(true);
                                }
                            }
                        }
                    }
                    // The flags are cleared on every row whatever the user answered and whether or
                    // not auto-calculation was on, so the same edits do not raise the prompt again
                    // on the next unload.
                    foreach (var item in DataSource.List)
                    {
                        item.EngineVolume_havechanged = false;
                    }
                }

            };
        }

        /// <summary>
        /// Runs when the IPO registry number field loses focus. It does nothing when no DataSource
        /// is bound.
        /// </summary>
        private void IPORegistryNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            DataSource?.ApplyIpoRegistryDefaultsForKeden();
        }

        /// <summary>
        /// The Unit to edit travels in the Hyperlink's Tag. The dictionary with id 2 is loaded for
        /// the document date returned by GTDService.GetDocumentDate, and the Unit is passed to its
        /// Exec. If the sender is not a Hyperlink or the Tag is not a Unit, nothing happens.
        /// </summary>
        void OnChooseUnitClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Unit unit = hyperlink.Tag as Unit;
                if (unit != null)
                {
                    DateTime dateDoc = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                    BaseDict.BaseDictionary dict = AppData.Dictionarys.GetDictionary(2, dateDoc);
                    dict.Exec(unit, null);
                }
            }
        }

        /// <summary>
        /// Unlike OnChooseUnitClicked, this opens DlgUnitsWithSwitch modally, centred and owned by
        /// BaseDictSettings.Owner. A row is preselected only when the unit already has a code. The
        /// unit is overwritten through Assign only when the dialog returns true with a selected
        /// row, so Cancel leaves it unchanged.
        /// </summary>
        void OnChooseUnitEECClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Unit unit = hyperlink.Tag as Unit;
                if (unit != null)
                {
                    DateTime dateDoc = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                    BaseDict.BaseDictionary unitsDictionary = AppData.Dictionarys.GetDictionary(73, dateDoc);
                    Broker.SprDlg.DlgUnitsWithSwitch win = new Broker.SprDlg.DlgUnitsWithSwitch(unitsDictionary, "Gabarity", dateDoc, unit, true);
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    win.Owner = BaseDict.BaseDictSettings.Owner;
                    if (!string.IsNullOrEmpty(unit.Code))
                    {
                        win.SelectedRow = unitsDictionary.GetDictionaryRecord(unit); // загружаемый справочник может отличаться от выбранного по коду

                    }

                    var res = win.ShowDialog();
                    if (res == true && win.SelectedRow != null)
                    {
                        unit.Assign(win.SelectedRow); // устанавливаем выбранное пользователем значение
                    }
                }

            }
        }

        /// <summary>
        /// Same pattern as OnChooseUnitClicked, but it takes a Currency from the Tag and uses the
        /// dictionary with id 12.
        /// </summary>
        void OnChooseCurrencyClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Currency currency = hyperlink.Tag as Currency;
                if (currency != null)
                {
                    DateTime dateDoc = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                    BaseDict.BaseDictionary dictionary = AppData.Dictionarys.GetDictionary(12, dateDoc);
                    dictionary.Exec(currency, null);
                }

            }
        }

        /// <summary>
        /// Same pattern again, taking a Country from the Tag and using the dictionary with id 1.
        /// </summary>
        void OnChooseCountryClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Country country = hyperlink.Tag as Country;
                if (country != null)
                {
                    DateTime dateDoc = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                    BaseDict.BaseDictionary dictionary = AppData.Dictionarys.GetDictionary(1, dateDoc);
                    dictionary.Exec(country, null);
                }

            }
        }

        /// <summary>
        /// Only a change of AllowLowerCase reapplies casing; every other print-property change is
        /// ignored.
        /// </summary>
        private void PrintProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllowLowerCase")
            {
                SetCharacterCasing();
            }
        }


        /// <summary>
        /// Removes the same print-settings handler as the Unloaded lambda. Removing a delegate that
        /// is no longer attached does nothing in .NET events, so when both run the second removal
        /// has no effect.
        /// </summary>
        private void EG31_Unloaded(object sender, RoutedEventArgs e)
           
        {
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
        }

        /// <summary>
        /// Stores the casing in the CharacterCasing dependency property. It then calls g_Loaded to
        /// set the same value directly on the text box inside eGoodsMark's template.
        /// </summary>
        private void SetCharacterCasing()
        {
            CharacterCasing ch = (CharacterCasing)AppData.Properties.PrintProperty.GetCharacterCasing();
            CharacterCasing = ch;
            g_Loaded(this.eGoodsMark, null);
        }

        /// <summary>
        /// Static callback, so every control instance is reached through the sender cast below. The
        /// order of steps matters: the old list's handler is removed, the new list is bound, a row
        /// is guaranteed to exist, the names combo is rebuilt, and then the document-type settings
        /// are applied.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataSource can never be cleared back to null on this control; trying to do so
            // throws.
            if (e.NewValue == null)
                throw new Exception("eAvtoGoodsGroupDescriptionR2.DataSource не может быть null.");

            // Detaching from the old list stops it from raising List_ListChanged after it has been
            // replaced. The handler is static, so the same delegate target is removed.
            if (e.OldValue is GoodsGroupDescription)
            {
                ((GoodsGroupDescription)e.OldValue).List.ListChanged -= new System.ComponentModel.ListChangedEventHandler(List_ListChanged);
            }


            var control = (eAvtoGoodsGroupDescription_r2)sender;
            // Any non-null value that is not a GoodsGroupDescription ends in the exception in the
            // else branch, and its message includes the type's full name.
            if (e.NewValue is GoodsGroupDescription)
            {
                GoodsGroupDescription data = (GoodsGroupDescription)e.NewValue;
                data.List.ListChanged += new System.ComponentModel.ListChangedEventHandler(List_ListChanged);
                // GoodsDescription is bound two-way to the DevExpress editor's EditValue, so edits
                // flow back into the data object.
                Binding b = new Binding("GoodsDescription");
                b.Source = data;
                b.Mode = BindingMode.TwoWay;
                control.eGoodsDescription.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

                // IsNotListGoody_Active is bound one-way and only enables or disables the
                // registration number editor.
                Binding regNumIB = new Binding("IsNotListGoody_Active");
                regNumIB.Source = data;
                regNumIB.Mode = BindingMode.OneWay;
                control.TextEdit_regNumI.SetBinding(IsEnabledProperty, regNumIB);

                // The grid shows the live list itself, so the Add, Delete and move buttons change
                // the grid directly through DataSource.List.
                control.grid.ItemsSource = data.List;
                #region Пусой список
                // After this step the list always has at least one row, created with
                // data.MainObject, so List[0] below and FocusedRow are valid.
                if (data.List.Count == 0)
                {
                    GoodsGroupInformation g = new GoodsGroupInformation(data.MainObject);
                    data.List.Add(g);
                }
                control.grid.View.FocusedRow = data.List[0];
                #endregion
                control.CalcGoodsName();

                #region зависит от типа документа 

                // For a GTD parent, the TNVED code is the goods item's g33 and the date is the
                // GTD's DateCalculate. For a KTS2 parent, the goods item is cast to KTSGoody2 and
                // its GoodsTNVEDCode is used. Any other parent throws. A MainObject that is
                // neither GTDGoody nor StatementDTGoody skips this region, so the TNVED text and
                // columns keep their XAML state.
                if (data.MainObject is GTDGoody)
                {
                    GTDGoody goods = (GTDGoody)data.MainObject;
                    string Code_TNVED_V_RK; DateTime DateCalculate;
                    if (goods.MainObject is BrokerDataClasses.GTD)
                    {
                        BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)goods.MainObject;
                        Code_TNVED_V_RK = goods.g33;
                        DateCalculate = gtd.DateCalculate;
                    }
                    else if (goods.MainObject is BrokerDataClasses.KTS.KTS2)
                    {
                        BrokerDataClasses.KTS.KTS2 kts = (BrokerDataClasses.KTS.KTS2)goods.MainObject;
                        Code_TNVED_V_RK = ((BrokerDataClasses.KTS.KTSGoody2)goods).GoodsTNVEDCode;
                        DateCalculate = kts.DateCalculate;
                    }
                    else throw new Exception("Не определен объект MainObject в eGoodsDescription");
                    // The dictionary with id 7 is cast to sprTnved; the TNVED description text
                    // comes from GetNameByCode10 for that code.
                    var sprTnved = (sprTnved)BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, DateCalculate);
                    control.textBlockTnvedDescription.Text = sprTnved.GetNameByCode10(Code_TNVED_V_RK);

                    // The GoodsName and Manufacturer columns are visible only when g31's
                    // GoodyKindMode is GoodyKind, the same mode that bAdd_Click treats as Keden.
                    control.grid.Columns["GoodsName"].Visible = (goods.g31.GoodyKindMode == G31GoodyKindMode.GoodyKind);

                    control.grid.Columns["Manufacturer"].Visible = (goods.g31.GoodyKindMode == G31GoodyKindMode.GoodyKind);
                }
                else if (data.MainObject is BrokerDataClasses.StatementDT.StatementDTGoody)
                {
                    // Only a StatementDT parent is accepted here; anything else throws. The
                    // GoodsName, QuantityName and Manufacturer columns are always hidden for this
                    // document type.
                    BrokerDataClasses.StatementDT.StatementDTGoody goody = (BrokerDataClasses.StatementDT.StatementDTGoody)data.MainObject;
                    string Code_TNVED_V_RK; DateTime DateCalculate;
                    if (goody.MainObject is BrokerDataClasses.StatementDT.StatementDT)
                    {
                        BrokerDataClasses.StatementDT.StatementDT stDT = (BrokerDataClasses.StatementDT.StatementDT)goody.MainObject;
                        Code_TNVED_V_RK = goody.g33;
                        DateCalculate = stDT.DateCalculate;
                    }
                    else throw new Exception("Не определен объект MainObject в eGoodsDescription");

                    var sprTnved = (sprTnved)BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, DateCalculate);
                    control.textBlockTnvedDescription.Text = sprTnved.GetNameByCode10(Code_TNVED_V_RK);

                    control.grid.Columns["GoodsName"].Visible = false;
                    control.grid.Columns["QuantityName"].Visible = false;
                    control.grid.Columns["Manufacturer"].Visible = false;
                }

                #endregion

            }
            else
                throw new Exception("eGoodsGroupDescription.DataSource не поддерживает типданных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Обновление коллекций комбобоксов
        /// </summary>
        private static void List_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // Only item additions and deletions trigger a rebuild; edits inside a row do not.
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded ||
                e.ListChangedType == System.ComponentModel.ListChangedType.ItemDeleted)
            {
                // The rebuild runs only when the sender is an eAvtoGoodsGroupDescription_r2;
                // otherwise nothing happens.
                var UC = sender as eAvtoGoodsGroupDescription_r2;
                if (UC != null)
                {
                    UC.DoUpdateComboBoxes();
                    UC.CalcGoodsName();
                }
            }
        }

        /// <summary>
        /// данные в combobox
        /// </summary>
        /// <param name="data">список данных </param>
        private static void UpdateComboBox(ComboBox combo, string property, GoodsGroupDescription data)
        {
            // The combo is filled from the named string property of each row, read through
            // reflection. If a row lacks that property, an exception is thrown. Values are
            // trimmed, blanks are skipped, and duplicates are found case-insensitively, keeping
            // the first spelling seen. For example, "Camry ", "camry" and "" give the single item
            // "Camry". The duplicate check scans every existing item for each row.
            combo.Items.Clear();
            for (int i = 0; i < data.List.Count; i++)
            {
                PropertyInfo p = data.List[i].GetType().GetProperty(property); // берем стандарт из текущей записи
                if (p == null) throw new Exception("Не найдено свойство \"" + property + "\"");

                string o = p.GetValue(data.List[i], null) as string;
                if (!string.IsNullOrEmpty(o) && o.Trim() != string.Empty)
                {
                    o = o.Trim();
                    bool bFound = false;
                    for (int j = 0; j < combo.Items.Count; j++)
                    {
                        string c = combo.Items[j].ToString();
                        if (c != null && (c.ToUpper() == o.ToUpper()))
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound) combo.Items.Add(o);
                }
            }
        }

        /// <summary>
        /// Ignores sender and e, and always works on eGoodsMark. If the template has no
        /// PART_EditableTextBox, nothing is set. The casing is read straight from the print
        /// settings, not from the CharacterCasing property.
        /// </summary>
        private void g_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox T = eGoodsMark.Template.FindName("PART_EditableTextBox", eGoodsMark) as TextBox;
            if (T != null)
            {
                T.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
            }
        }
        
        /// <summary>
        /// Pressing Enter in eCodeMar looks up the typed text in the dictionary with id 59, which
        /// must be a sprTransportMarks. A match is assigned into the focused row. When there is no
        /// match, the dictionary's Exec is opened for that row. Either way, the Enter navigation
        /// below still runs.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {            
            if (e.Key == Key.Return && sender == eCodeMar)
            {
                var dict = AppData.Dictionarys.GetDictionary(59) as sprTransportMarks;
                if (dict != null)
                {
                    var mark = dict.GetMarkCodeByCode((sender as DevExpress.Xpf.Editors.TextEdit).Text) as sprTransportMarksRec;
                    if (mark != null)
                    {
                        if (view.FocusedRow != null)
                            ((Sector.Core.SaveObject)view.FocusedRow).Assign(mark);
                    }
                    else if (view.FocusedRow != null)
                    {
                        BrokerDataClasses.AppData.Dictionarys.GetDictionary(59).Exec(view.FocusedRow, null);
                    }
                }
            }
            
            // Shift+Enter moves focus to the previous element and returns, so the forward move in
            // the next block does not also run.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            }
            
            // Plain Enter calls Utils.RefreshBinding on the sender before moving focus to the next
            // element, and marks the key as handled.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }


        /// <summary>
        /// Closes this layer. First, if the focused row has every listed text field empty and every
        /// listed number at zero, that row is removed. A row with only its VIN filled in is kept.
        /// Tag must hold a LayerManager, or the cast throws. BackLayer gets this control's Canvas
        /// Z-index, and LastLayerTypeName is then reset to an empty string.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation g = grid.View.FocusedRow as GoodsGroupInformation;
            if (g != null)
            {
                if (string.IsNullOrEmpty(g.GoodsName) &&
                    string.IsNullOrEmpty(g.DateVypAutoStr) &&
                    string.IsNullOrEmpty(g.Dimensions) &&
                    string.IsNullOrEmpty(g.EngineId) &&
                    string.IsNullOrEmpty(g.EngineVolume) &&
                    string.IsNullOrEmpty(g.GoodsMark) &&
                    string.IsNullOrEmpty(g.GoodsMarking) &&
                    string.IsNullOrEmpty(g.GoodsModel) &&
                    string.IsNullOrEmpty(g.GoodsSort) &&
                    string.IsNullOrEmpty(g.GoodsStandard) &&
                    string.IsNullOrEmpty(g.Manufacturer) &&
                    string.IsNullOrEmpty(g.MarkCode) &&
                    g.Power == 0 &&
                    g.GoodsGroupInformation_r2_Additons.EngineVolumeMeasure == 0 &&
                    g.GoodsGroupInformation_r2_Additons.EngineMaxPowerMeasure == 0 &&
                    g.GoodsGroupInformation_r2_Additons.TransportCarryingCapacityMeasure == 0 &&
                    g.GoodsGroupInformation_r2_Additons.VehicleMileageMeasure == 0 &&
                    g.CarCost == 0 &&
                    string.IsNullOrEmpty(g.GoodsGroupInformation_r2_Additons.EmergencyDeviceId) &&
                    string.IsNullOrEmpty(g.ChassisId) &&
                    string.IsNullOrEmpty(g.VIN)
                )
                {
                    // удаляем, если пустая строка
                    this.DataSource.List.Remove(g);
                }
            }
            
            ((LayerManager)this.Tag).BackLayer(Canvas.GetZIndex(this));
            ((LayerManager)this.Tag).LastLayerTypeName = "";
        }

        /// <summary>
        /// Fills the unbound NumRow column with the grid row handle for the list index plus one.
        /// The numbering therefore follows the grid's row order, and the first row shows 1.
        /// </summary>
        void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Only eGoodsMark is refreshed, and it is filled from the rows' GoodsModel values.
        /// </summary>
        private void DoUpdateComboBoxes()
        {
            UpdateComboBox(eGoodsMark, "GoodsModel", DataSource);
        }

        /// <summary>
        /// The new row starts with EngineVolume_havechanged set, so the unload check can consider
        /// it. The prompt still needs its old volume to differ from the current
        /// EngineVolumeMeasure.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation G = new GoodsGroupInformation(DataSource.MainObject) { EngineVolume_havechanged=true };

            bool bKeden = false;

            // Keden mode means a GTDGoody whose g31 is in GoodyKind mode. In that mode, when the
            // copy checkbox is ticked and rows exist, the last row's GoodsName is copied into the
            // new row.
            if (DataSource?.MainObject is GTDGoody goody && goody.g31 . GoodyKindMode == G31GoodyKindMode.GoodyKind)
            {
                bKeden = true;
                if (chkCopyPrecedingName.IsChecked == true && DataSource.List.Count > 0)
                {
                    G.GoodsName = DataSource.List.Last().GoodsName;
                }
            }

            DataSource.List.Add(G);
            grid.View.FocusedRow = G;

            // In Keden mode, focus goes to eGoodsName_ only when the name was not copied;
            // otherwise focus is not moved here. In all other modes, focus goes to eGoodsMark.
            if(bKeden)
            {
                if (chkCopyPrecedingName.IsChecked != true)
                {
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eGoodsName_);
                }
            }
            else
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eGoodsMark);
            }
            


            DoUpdateComboBoxes();
        }

        /// <summary>
        /// Deletion is confirmed first. If the list becomes empty, a blank row created with a null
        /// main object is added and focused, which keeps the rule that at least one row exists.
        /// Both combo boxes are then rebuilt.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation g = grid.GetFocusedRow() as GoodsGroupInformation;
            if (g == null)
            {
                System.Windows.MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            else
            {
                MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    DataSource.List.Remove(g);
                    if (DataSource.List.Count == 0)
                    {
                        DataSource.List.Add(new GoodsGroupInformation(null));
                        grid.View.FocusedRow = DataSource.List[0];
                    }
                    DoUpdateComboBoxes();
                    CalcGoodsName();
                }
            }
        }

        /// <summary>
        /// Runs only when the list is non-empty and the user confirms. Clearing leaves exactly one
        /// blank row, created with a null main object and focused.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation g = grid.GetFocusedRow() as GoodsGroupInformation;
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new GoodsGroupInformation(null));
                    grid.View.FocusedRow = DataSource.List[0];
                    DoUpdateComboBoxes();
                }
            }
        }

        /// <summary>
        /// Only the last character of the composed text is checked; if it is not a digit, the input
        /// is dropped.
        /// </summary>
        private void eGoodsYahre_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        private void eRabV_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Only the first character of the composed text is checked. Pasted text is filtered
        /// separately by OnPaste, and the space key by eRabV_PreviewKeyDown.
        /// </summary>
        private void eRabV_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length > 0 && !char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        /// <summary>
        /// Expanding and collapsing both write the current state through SaveStateExpanderTnved.
        /// </summary>
        private void expanderDescriptionTnved_Expanded(object sender, RoutedEventArgs e)
        {
            SaveStateExpanderTnved();
        }


        private void expanderDescriptionTnved_Collapsed(object sender, RoutedEventArgs e)
        {
            SaveStateExpanderTnved();
        }

        /// <summary>
        /// Writes IsExpanded to the G31ExpandDescriptionTnved setting and saves the settings on
        /// every toggle.
        /// </summary>
        private void SaveStateExpanderTnved()
        {
            PropertiesData.SetValue(Property._PropertiesEnum.G31ExpandDescriptionTnved, expanderDescriptionTnved.IsExpanded);
            PropertiesData.Save();
        }


        /// <summary>
        /// The handlers are detached while the stored state is restored, so restoring does not
        /// trigger an immediate save, and are then attached again. Removing handlers that are not
        /// yet attached does nothing.
        /// </summary>
        private void LoadStateExpanderTnved()
        {
            expanderDescriptionTnved.Expanded -= expanderDescriptionTnved_Expanded;
            expanderDescriptionTnved.Collapsed -= expanderDescriptionTnved_Collapsed;
            expanderDescriptionTnved.IsExpanded = AppData.Properties.G31Property.G31ExpandDescriptionTnved;
            expanderDescriptionTnved.Expanded += expanderDescriptionTnved_Expanded;
            expanderDescriptionTnved.Collapsed += expanderDescriptionTnved_Collapsed;
        }


        /// <summary>
        /// Opens the dictionary with id 59 for the focused row and then moves focus to the Add
        /// button. Nothing happens when no row is focused.
        /// </summary>
        private void linkMarkCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(59).Exec(view.FocusedRow, null);
                bAdd.Focus();
            }

        }


        /// <summary>
        /// Selects all of the TNVED description text and copies it to the clipboard. It does
        /// nothing when the control or its Document is null.
        /// </summary>
        private void TNVEDNAME_copy_menuclick(object sender, RoutedEventArgs e)
        {
            var a = textBlockTnvedDescription;
            if (a != null && a.Document != null)
            {
                a.SelectAll();
                a.Copy();
            }
        }


        /// <summary>
        /// Swaps the focused row with the one above it. For example, with [A, B, C] and B focused,
        /// pos is 1, the list becomes [B, A, C] and B stays focused. The top row (pos 0) and a row
        /// not in the list (pos -1) leave the list unchanged. Focus is cleared and then set to the
        /// moved row at pos - 1.
        /// </summary>
        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation g = grid.GetFocusedRow() as GoodsGroupInformation;
            if (g == null)
                return;
            var pos = DataSource.List.IndexOf(g);
            if (pos > 0)
            {
                DataSource.List[pos] = DataSource.List[pos - 1];
                DataSource.List[pos - 1] = g;
                grid.View.FocusedRow = null;
                grid.View.FocusedRow = DataSource.List[pos - 1];
            }

        }


        /// <summary>
        /// Does anything only when a grid row is focused, and then opens the dictionary with id 12
        /// for the document date.
        /// </summary>
        private void linkCurrency_Click(object sender, RoutedEventArgs e)
        {
            Currency C = null;
            GoodsGroupInformation g = grid.GetFocusedRow() as GoodsGroupInformation;
            if (g != null)
            {
                DateTime dateDoc = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BaseDict.BaseDictionary dictionary = AppData.Dictionarys.GetDictionary(12, dateDoc);
                dictionary.Exec(C, null);
            }
        }


        /// <summary>
        /// Passes the focused row's Unit to the Exec of the dictionary with id 2 for the document
        /// date. Nothing happens when no row is focused.
        /// </summary>
        private void linkCodeEdIzm_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation g = grid.GetFocusedRow() as GoodsGroupInformation;
            if (g != null)
            {
                DateTime dateDoc = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BaseDict.BaseDictionary dictionary = AppData.Dictionarys.GetDictionary(2, dateDoc);
                dictionary.Exec(g.Unit, null);
            }
        }

        /// <summary>
        /// Mirror of bUp_Click. With [A, B, C] and B focused, the list becomes [A, C, B] and B
        /// stays focused. The last row is not moved.
        /// </summary>
        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation g = grid.GetFocusedRow() as GoodsGroupInformation;
            if (g == null)
                return;
            var pos = DataSource.List.IndexOf(g);
            if (pos < DataSource.List.Count - 1)
            {
                DataSource.List[pos] = DataSource.List[pos + 1];
                DataSource.List[pos + 1] = g;
                grid.View.FocusedRow = null;
                grid.View.FocusedRow = DataSource.List[pos + 1];
            }
        }

        /// <summary>
        /// выбранный вид товара?
        /// </summary>
        private void cbGoodsName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen item's Content string into the focused row's GoodsName. Nothing
            // happens if there is no selected ComboBoxItem or no focused row.
            GoodsGroupInformation goods = (grid.View.FocusedRow as GoodsGroupInformation);
            ComboBoxItem c = cbGoodsName.SelectedItem as ComboBoxItem;
            if (c != null && goods != null)
            {
                goods.GoodsName = c.Content as string;
            }
        }

        /// <summary>
        /// установить комбо бокс по выбранноу строке таблице list
        /// </summary>
        private void CalcGoodsName()
        {
            // Rebuilds cbGoodsName from the rows' non-empty GoodsName values. Unlike
            // UpdateComboBox, values are not trimmed and duplicates are matched case-sensitively.
            // For example, "Car", "car", "Car" gives the two items "Car" and "car".
            cbGoodsName.Items.Clear();

            for (int var = 0; var < DataSource.List.Count; var++)
            {
                if (!string.IsNullOrEmpty(DataSource.List[var].GoodsName))
                {
                    bool flag = false;

                    for (int var2 = 0; var2 < cbGoodsName.Items.Count; var2++)
                    {
                        string goodName = (cbGoodsName.Items[var2] as ComboBoxItem).Content as string;
                        if (DataSource.List[var].GoodsName == goodName)
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (!flag)
                    {
                        ComboBoxItem itemCombo = new ComboBoxItem();
                        itemCombo.Content = DataSource.List[var].GoodsName;
                        cbGoodsName.Items.Add(itemCombo);
                    }
                }
            }
        }


        /// <summary>
        /// Blocks the space key when it is pressed, before any text input is produced.
        /// </summary>
        private void eRabV_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Text that is null in UnicodeText leaves the paste untouched. If any character is neither
        /// a digit nor '.', the paste is replaced with empty text. Otherwise the same text is
        /// passed on as plain Text. For example, "12.5" is pasted as it is, while "12,5" pastes
        /// nothing. char.IsDigit also accepts non-ASCII Unicode decimal digits.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            string fullText = (string)e.DataObject.GetData(DataFormats.UnicodeText);
            if (fullText == null)
                return;
            var dataObject = new DataObject();
            bool isValid =
                fullText.Any(c => !char.IsDigit(c) && !Equals(c, '.'));
            if (isValid)
            {
                dataObject.SetData(DataFormats.Text, "");
                e.DataObject = dataObject;
                return;
            }
            dataObject.SetData(DataFormats.Text, fullText);
            e.DataObject = dataObject;

        }

        private void pnlManufacturer_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ManufacturerChange_hypclick(object sender, RoutedEventArgs e)
        {
            // Takes the first selected row of the TableView.
            var GIInformation = (((((this.grid.View as DevExpress.Xpf.Grid.TableView)).SelectedRows[0])) as GoodsGroupInformation);
            if (GIInformation != null)
            {
                G31_1_Manufavturer_change_win twin = new G31_1_Manufavturer_change_win();
                twin.TextEdit_old.Text = GIInformation.Manufacturer;
                twin.TextEdit_new.Text = GIInformation.Manufacturer;
                // The dialog opens with both old and new fields set to the row's manufacturer. A
                // rename happens only on OK, with a non-empty new value that differs from the
                // row's current one.
                twin.ShowDialog();
                if (twin.DialogResult == true)
                {
                    if (!string.IsNullOrEmpty(twin.TextEdit_new.Text))
                    {
                        if (GIInformation.Manufacturer != twin.TextEdit_new.Text)
                        {
                            // Renames only within a GTD. Every row in the g31 lists of gtd.Goodys
                            // whose Manufacturer exactly equals the dialog's old text gets the new
                            // text. ToArray collects the matches before any of them is changed.
                            var gtd = (DataSource.MainObject.MainObject) as BrokerDataClasses.GTD;
                            if (gtd != null)
                            {
                                foreach (var item in (gtd.Goodys.SelectMany(s => s.g31.GoodsGroupDescription.List)).Where(s => s.Manufacturer == twin.TextEdit_old.Text).ToArray())
                                {
                                    item.Manufacturer = twin.TextEdit_new.Text;
                                }
                            }
                        }
                    }
                }
                
            }
        }

        private void eGoodsName_GotFocus_1(object sender, RoutedEventArgs e)
        {
            #region set maxlegth
            // Uses the ComboBox automation peer to reach the inner TextBox. The 150-character
            // limit is set only when the peer reports exactly one child and that child is a
            // TextBoxAutomationPeer. The sender must be a ComboBox, or the cast throws.
            var spi = new System.Windows.Automation.Peers.ComboBoxAutomationPeer((ComboBox)sender);
            var chs = spi.GetChildren();

            if (chs != null && chs.Count == 1 && chs[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer)
            {
                ((System.Windows.Controls.TextBox)((System.Windows.Automation.Peers.TextBoxAutomationPeer)chs[0]).Owner).MaxLength = 150;
            }
            #endregion
            UpdateComboBoxManufacturer();
        }

        /// <summary>
        /// Applies print-settings casing to eManufacturer's inner text box and clears its items.
        /// The list stays empty unless the parent is a GTD. Manufacturers are collected trimmed
        /// from both Goodys and ListGoodys, and exact duplicates are then removed. For example, "
        /// ACME" and "ACME" give one item, while "Acme" stays as a separate item.
        /// </summary>
        private void UpdateComboBoxManufacturer()
        {
            TextBox T = eManufacturer.Template.FindName("PART_EditableTextBox", eManufacturer) as TextBox;
            if (T != null)
            {
                T.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
            }
            eManufacturer.Items.Clear();

            var gtdGoody = DataSource?.MainObject as BrokerDataClasses.GTDGoody;
            if (gtdGoody == null) return;

            var gtdDoc = gtdGoody.MainObject as BrokerDataClasses.GTD;
            if (gtdDoc == null) return;

            List<string> items = new List<string>();


            foreach (var item in gtdDoc.Goodys)
            {
                foreach (GoodsGroupInformation _g31 in item.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(_g31.Manufacturer))
                    {
                        items.Add(_g31.Manufacturer.Trim());
                    }
                }
            }

            foreach (var item in gtdDoc.ListGoodys)
            {
                foreach (GoodsGroupInformation _g31 in item.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(_g31.Manufacturer))
                    {
                        items.Add(_g31.Manufacturer.Trim());
                    }
                }
            }

            foreach (var item in items.Distinct())
            {
                if (!string.IsNullOrEmpty(item))
                {
                    eManufacturer.Items.Add(item);
                }
            }

        }
    }
}
