/*
 * A WPF user control edits one Declarant through several country tabs (Kazakh, Russian, Belarusian
 * and a foreign tab), whose editors all bind two-way to the same Declarant, its BranchDescription
 * and its Address. Setting DataSource rebuilds the tab set for the country program or TD mode,
 * converts the address to AddressExtended, rebinds every editor and subscribes
 * data_PropertyChanged. That handler keeps the organization/person radio pairs of all tabs in
 * step, and when the type changes it asks before clearing the identity card or branch data that
 * belongs to the old type. Hyperlinks and buttons open lookup dictionaries that fill the
 * Declarant, and add-buttons validate it and copy it into the participant, branch or
 * foreign-person directories. Many handlers detach data_PropertyChanged while they mass-assign the
 * Declarant, so those assignments skip the type-change prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Documents;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;


namespace Broker.CommonControls.R2
{
    /// <summary>
    /// Логика взаимодействия для eDeclarant_ex_R2.xaml
    /// </summary>
    public partial class eDeclarant_ex_R2 : UserControl
    {
        /// <summary>
        /// Whitelist for the numeric ID boxes. The PreviewTextInput handlers compare the whole
        /// composed text against these entries, so only a single digit passes. A multi-character
        /// composition such as "12" is rejected even though every character is a digit.
        /// </summary>
        private readonly string[] _ptnmatch = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };

        /// <summary>
        /// Every assignment of a new Declarant runs DataSourceChanged, which rebuilds the tabs and
        /// all bindings. Null or non-Declarant values end in an exception after the tab rebuild has
        /// already run.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
             DependencyProperty.Register("DataSource", typeof(Declarant), typeof(eDeclarant_ex_R2),
             new PropertyMetadata(null, new PropertyChangedCallback(DataSourceChanged)));

        /// <summary>
        /// Static reference to the control whose DataSource was set last.
        /// </summary>
        private static eDeclarant_ex_R2 fThis;
        /// <summary>
        /// Re-entrancy flag for the IsOrganization prompt in data_PropertyChanged. It is static, so
        /// while one instance is handling a type change, all instances skip the prompt.
        /// </summary>
        private static bool isworking = false;
        /// <summary>
        /// Foreign-person directory. The constructor loads it outside design mode and uses it as
        /// the grid source. The foreign tab's save, load and lookup actions all go through it.
        /// </summary>
        private sprForeignPersons fSprForeignPersons;


        /// <summary>
        /// Initializes the directory grid only at runtime, so the designer does not touch AppData.
        /// The RnnAsLink flags are set in both runtime and design mode.
        /// </summary>
        public eDeclarant_ex_R2()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The same directory instance backs the grid and the check-in, check-out and
                // name-search handlers, so rows added through it show up in the grid.
                fSprForeignPersons = (sprForeignPersons)AppData.Dictionarys.GetDictionary(QueryConsts.ForeignPersons);
                grid.ItemsSource = fSprForeignPersons.List;
                if (fSprForeignPersons.List.Count > 0)
                {
                    // Pre-focuses the first foreign person so the grid starts with a current row.
                    // With an empty list no row is focused, and check-out then finds nothing to
                    // copy.
                    view.FocusedRow = fSprForeignPersons.List[0];
                }
            }

            eITN2.RnnAsLink = false;
            eITN2Foreign.RnnAsLink = false;
        }

        public bool IsTD { get; set; }

        /// <summary>
        /// When this callback runs, DataSource already returns the new value, so every handler
        /// reached from here works on the new Declarant. The static fThis is overwritten on every
        /// call.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = (eDeclarant_ex_R2)sender;
            // The selection handler is detached while tabs are cleared and re-added. Otherwise
            // each intermediate selection would write its index into DataSource.Tab and overwrite
            // the saved tab before UpdateBindings reads it.
            fThis.TabControl.SelectionChanged -= fThis.TabControl_SelectionChanged;
            if (!fThis.IsTD)
            {

                // In non-TD mode the tab set is rebuilt: the country tab is inserted at index 0
                // and TabIn follows at index 1. For any program other than Kazakhstan or Russia,
                // the tab control is left empty.
                fThis.TabControl.Items.Clear();
                if (AppData.CountryProgram == CountryProgram.KAZAKHSTAN)
                {
                    fThis.TabControl.Items.Add(fThis.TabIn);
                    fThis.TabControl.Items.Insert(0, fThis.TabKz);
                    fThis.TabControl.SelectedItem = fThis.TabKz;
                }
                else if (AppData.CountryProgram == CountryProgram.RUSSIA)
                {
                    fThis.TabControl.Items.Add(fThis.TabIn);
                    fThis.TabControl.Items.Insert(0, fThis.TabRu);
                    fThis.TabControl.SelectedItem = fThis.TabRu;

                    // Moves the foreign-tab address editor to a fixed offset in the Russian
                    // layout. No other branch resets this margin.
                    fThis.eAddressIn.Margin = new Thickness(10, 211, 0, 0);
                }
            }
            else
            {
                // In TD mode the XAML tab set is kept as it is, and each ITN editor is given a
                // fixed country view instead.
                fThis.eITN2.SetView(CountryProgram.KAZAKHSTAN);
                fThis.eITNRu.SetView(CountryProgram.RUSSIA);
                fThis.eITNRuOb.SetView(CountryProgram.RUSSIA);
                fThis.eITNBl.SetView(CountryProgram.BELARUS);
                fThis.eITNBlOb.SetView(CountryProgram.BELARUS);
            }
            // The handler is reattached before UpdateBindings. Setting SelectedIndex there
            // therefore raises SelectionChanged whenever the index really changes.
            fThis.TabControl.SelectionChanged += fThis.TabControl_SelectionChanged;

            if (e.NewValue == null)
            {
                throw new Exception("eDeclarant.DataSource не может быть null.");
            }
            if (e.NewValue is Declarant)
            {
                var control = (eDeclarant_ex_R2)sender;
                var data = (Declarant)e.NewValue;
                // OldValue is passed so UpdateBindings can unsubscribe data_PropertyChanged from
                // the previous Declarant.
                UpdateBindings(control, data, e.OldValue);
            }
            else
            {
                throw new Exception(@"Declarant.DataSource не поддерживает тип объекта """ + e.NewValue.GetType().FullName + @"""");
            }
        }

        /// <summary>
        /// Rebinds every editor of every tab to data and resyncs the radio pairs, expanders and ITN
        /// flags. It is also called from the dictionary handlers with oldValue null, so they must
        /// balance the extra subscription it adds.
        /// </summary>
        private static void UpdateBindings(eDeclarant_ex_R2 c, Declarant data, object oldValue)
        {
            // Runs before any binding, because the Kazakh and foreign address editors bind to
            // data.Address as an AddressExtended. The replacement object has to be in place before
            // those bindings read it.
            TransformDeclarantAddressToAddressExtended(data);

            if (oldValue is Declarant)
            {
                ((Declarant)oldValue).PropertyChanged -= c.data_PropertyChanged;
            }

            // Name length limits come from MaxCapacity, either 50 or 120. They are reapplied on
            // each rebind because the transition-period flags and the parent type can differ per
            // Declarant.
            c.eKrNameKZ.MaxLength = c.MaxCapacity;
            c.eKrNameRu.MaxLength = c.MaxCapacity;
            c.eKrNameForeign.MaxLength = c.MaxCapacity;
            c.eNameOb.MaxLength = c.MaxCapacity;
            c.eNameObRu.MaxLength = c.MaxCapacity;
            c.eKrNameBl.MaxLength = c.MaxCapacity;
            c.eNameObBl.MaxLength = c.MaxCapacity;
            c.eNameObForeign.MaxLength = c.MaxCapacity;

            // The radios are set before Redraw, because Redraw decides the Kazakh identity card
            // visibility from rbOrgKZ, not from the data.
            c.rbOrgKZ.IsChecked = data.IsOrganization;
            c.rbFizKZ.IsChecked = !data.IsOrganization;
            c.rbOrgForeign.IsChecked = data.IsOrganization;
            c.rbFizForeign.IsChecked = !data.IsOrganization;

            c.rbOrgRu.IsChecked = data.IsOrganization;
            c.rbFizRu.IsChecked = !data.IsOrganization;

            c.rbOrgBl.IsChecked = data.IsOrganization;
            c.rbFizBl.IsChecked = !data.IsOrganization;


            // Restores the tab saved in data.Tab. If the index changes, the reattached
            // SelectionChanged handler fires and writes the same value back.
            c.TabControl.SelectedIndex = data.Tab;

            c.Redraw();
            c.RedrawRu();
            c.RedrawBl();

            data.PropertyChanged += c.data_PropertyChanged;
            // Outside the DT2 transition period, the third contractor-indicator item is removed
            // from all four combos. Only the Kazakh combo's count is tested. Example: with 3 items
            // the first rebind trims every combo to 2, and later rebinds see 2 and skip.
            if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2 && c.cbContractorIndicatorKZ.Items.Count > 2)
            {
                c.cbContractorIndicatorKZ.Items.RemoveAt(2);
                c.cbContractorIndicatorRu.Items.RemoveAt(2);
                c.cbContractorIndicatorBl.Items.RemoveAt(2);
                c.cbContractorIndicatorForeign.Items.RemoveAt(2);
            }

            // A single Binding instance is applied to all four combos, so every tab shows the same
            // ContractorIndicatorInt. The combos' item order is the stored integer: index 0
            // selects item 0.
            Binding b = new Binding("ContractorIndicatorInt") { Source = data, Mode = BindingMode.TwoWay };
            c.cbContractorIndicatorKZ.SetBinding(ComboBox.SelectedIndexProperty, b);
            c.cbContractorIndicatorRu.SetBinding(ComboBox.SelectedIndexProperty, b);
            c.cbContractorIndicatorBl.SetBinding(ComboBox.SelectedIndexProperty, b);
            c.cbContractorIndicatorForeign.SetBinding(ComboBox.SelectedIndexProperty, b);

            b = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
            c.eOrganizationNameKZ.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
            c.eKrNameKZ.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
            c.eAddressKZ.SetBinding(eAddressExtended.DataSourceProperty, b);

            b = new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay };
            c.eIdentityCardKZ.SetBinding(eIdentityCard_R2.DataSourceProperty, b);

            // The ITN's parent fields are set before binding. FillDecl.None marks the main ITN,
            // while the branch ITN below gets FillDecl.BranchDescription. Both point back to this
            // Declarant.
            data.ITN.ParentFillType = FillDecl.None;
            data.ITN.ParentObject = data;
            // The Kazakh and foreign BIN boxes both bind through the path ITN.BIN. The binding
            // resolves data.ITN when it is evaluated, so the path follows a replaced ITN object.
            b = new Binding("ITN.BIN") { Source = data, Mode = BindingMode.TwoWay };
            c.eBINKZ.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.BIN") { Source = data, Mode = BindingMode.TwoWay };
            c.eBINForeign.SetBinding(TextEdit.EditValueProperty, b);

            // Source is fixed to the Address instance that exists at this moment. The binding
            // therefore follows that object, not later replacements of data.Address, until the
            // next UpdateBindings.
            c.eContacts.SetBinding(Contacts.DataContextProperty, new Binding("Contacts") { Source = data.Address, Mode = BindingMode.TwoWay });

            b = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eNameOb.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eAddressObosob.SetBinding(eAddress.DataSourceProperty, b);

            // The branch ITN carries the same parent Declarant but a different fill type, so the
            // two ITN editors can be told apart.
            data.BranchDescription.ITN.ParentFillType = FillDecl.BranchDescription;
            data.BranchDescription.ITN.ParentObject = data;
            b = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eITN2.SetBinding(eITN.DataSourceProperty, b);

            b = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
            c.eOrganizationNameForeign.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
            c.eKrNameForeign.SetBinding(TextEdit.EditValueProperty, b);

            // The foreign tab shares the main Address with the Kazakh tab. Edits in either tab
            // change the same object.
            b = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
            c.eAddressIn.SetBinding(eAddressExtended.DataSourceProperty, b);

            b = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eITN2Foreign.SetBinding(eITN.DataSourceProperty, b);

            b = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eNameObForeign.SetBinding(TextEdit.EditValueProperty, b);

            c.eContactsForeign.SetBinding(Contacts.DataContextProperty, new Binding("Contacts") { Source = data.Address, Mode = BindingMode.TwoWay });


            b = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eAddressObosobForeign.SetBinding(eAddress.DataSourceProperty, b);

            //// -- Россия
            if (data.MainObject is GTD)
            {
                Binding resBinding = new Binding("MainObject.Resolution") { Source = data, Mode = BindingMode.OneWay };
                BindingOperations.SetBinding(c, DeclarationScope.ResolutionProperty, resBinding);
            }
            b = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
            c.eOrganizationNameRu.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
            c.eKrNameRu.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
            c.eLangRu.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
            // The Russian and Belarusian tabs use eAddress.DataSourceProperty, while the Kazakh
            // and foreign tabs use eAddressExtended. All of them point at the same data.Address.
            c.eAddressRu.SetBinding(eAddress.DataSourceProperty, b);


            b = new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay };
            c.eIdentityCardRu.SetBinding(eIdentityCard.DataSourceProperty, b);

            b = new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay };
            c.eITNRu.SetBinding(eITN.DataSourceProperty, b);

            b = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eNameObRu.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eAddressObosobRu.SetBinding(eAddress.DataSourceProperty, b);

            b = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eITNRuOb.SetBinding(eITN.DataSourceProperty, b);

            //// -- Беларусь
            b = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
            c.eOrganizationNameBl.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
            c.eKrNameBl.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
            c.eLangBl.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
            c.eAddressBl.SetBinding(eAddress.DataSourceProperty, b);


            b = new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay };
            c.eIdentityCardBl.SetBinding(eIdentityCard.DataSourceProperty, b);

            b = new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay };
            c.eITNBl.SetBinding(eITN.DataSourceProperty, b);

            b = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eNameObBl.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eAddressObosobBl.SetBinding(eAddress.DataSourceProperty, b);

            b = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
            c.eITNBlOb.SetBinding(eITN.DataSourceProperty, b);




            // RefreshTabs and RefreshITN run explicitly because SelectionChanged fires only when
            // the index changes. On a reload with the same tab, the country program and NoFindRNN
            // would otherwise keep the previous Declarant's values.
            c.RefreshTabs(); // Обновляем во вкладку Каз (или Ру)   -->  нужно обновить ИНН\РНН вкладки) после загрузки данных
            c.RefreshITN();

            // The identity-card options depend on both IsOrganization and the parent GTD's
            // resolution, so they are recomputed for every new Declarant.
            c.ApplyIdentityCardOptions();
        }

        /// <summary>
        /// Upgrades a plain Address to AddressExtended in place. It copies postal code, country,
        /// region, region code, city, street and contacts, and keeps the same MainObject. Null
        /// declarants, null addresses and addresses that are already extended are left untouched.
        /// </summary>
        private static void TransformDeclarantAddressToAddressExtended(Declarant declarant)
        {
            if (declarant == null)
            {
                return;
            }

            // In the new data model address stores within declarant.
            if (declarant.Address == null || declarant.Address is AddressExtended)
            {
                return;
            }

            Address oldAddress = declarant.Address;
            declarant.Address = new AddressExtended(oldAddress.MainObject)
            {
                PostalCode = oldAddress.PostalCode,
                Country = oldAddress.Country,
                Region = oldAddress.Region,
                RegionCode = oldAddress.RegionCode,
                City = oldAddress.City,
                StreetHouse = oldAddress.StreetHouse,
                Contacts = oldAddress.Contacts
            };
        }

        /// <summary>
        /// Maximum length for name fields. Under a Transit TD parent the TD507 flag decides;
        /// otherwise the DT2 flag decides. Example: a TD parent outside the TD507 period gets 50,
        /// and any parent inside its matching period gets 120.
        /// </summary>
        public int MaxCapacity
        {
            get
            {
                if (DataSource != null && DataSource.MainObject is BrokerDataClasses.Transit.TD)
                {
                    if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateTD507)
                    {
                        return 50;
                    }
                    else
                    {
                        return 120;
                    }
                }
                else
                {
                    if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2)
                    {
                        return 50;
                    }
                    else
                    {
                        return 120;
                    }
                }
            }
        }


        public Declarant DataSource
        {
            get { return (Declarant)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Returns true at once when the old type left no data behind. Otherwise the user's Yes or
        /// No decides.
        /// </summary>
        private static bool CanChangeType(Declarant data)
        {
            bool result = true;
            if (HasInternalData(data))
            {
                result = isUserAcceptDelete(data);
            }
            return result;
        }

        /// <summary>
        /// Opens a lookup that fills the Declarant. The foreign branch uses the foreign-person
        /// directory; the other branch uses the participant directory and then rebinds.
        /// data_PropertyChanged is detached while the lookup runs, so an IsOrganization change from
        /// the lookup does not prompt or clear data.
        /// </summary>
        private void linkName_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }

            DataSource.PropertyChanged -= data_PropertyChanged;
            // Inside the else branch the subscription count goes 0, then 1 from UpdateBindings,
            // then 0 after the explicit removal. The final += leaves exactly one subscription on
            // either path.
            if (IsKedenForeignTab())
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
            else
            {
                object oldRow = DataSource;
                // Looks up the participant record that matches the current Declarant. Exec
                // receives it, or null, as the row to start from.
                sprParticipantsVEDRec tmp = AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU).GetDictionaryRecord(oldRow) as sprParticipantsVEDRec;
                AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU).Exec(DataSource, tmp);
                UpdateBindings(this, DataSource, null);
                DataSource.PropertyChanged -= data_PropertyChanged;
            }
            DataSource.PropertyChanged += data_PropertyChanged;
        }

        private void eBIN_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_ptnmatch.Contains(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Called after IsOrganization has already changed, so it checks data of the previous type.
        /// Becoming an organization tests the identity card; becoming a person tests the branch
        /// description.
        /// </summary>
        private static bool HasInternalData(Declarant data)
        {
            bool result = data.IsOrganization;

            if (result)
            {
                return !data.IdentityCard.IsEmpty();
            }
            return !data.BranchDescription.IsEmpty();
        }
        /// <summary>
        /// The question matches HasInternalData: a switch to organization offers to delete the
        /// passport data, and a switch to person offers to delete the branch data.
        /// </summary>
        private static bool isUserAcceptDelete(Declarant data)
        {
            bool result = data.IsOrganization;
            string message = "";
            if (result)
            {
                message = "Вы действительно хотите удалить паспортные данные?";
            }
            else
            {
                message = "Вы действительно хотите удалить данные по филиалам?";
            }
            return (System.Windows.MessageBox.Show(message, "Внимание", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes);
        }

        /// <summary>
        /// Clears whatever CanChangeType approved. Because IsOrganization already holds the new
        /// type, an organization loses its identity card and a person loses its branch description.
        /// </summary>
        private static void DeleteInternalData(Declarant data)
        {
            bool result = data.IsOrganization;

            if (result)
            {
                data.IdentityCard.Clear();
            }
            else
            {
                data.BranchDescription.Clear();
            }


        }

        /// <summary>
        /// Runs on every Declarant property change. Only an IsOrganization change outside isworking
        /// goes through the confirm-or-revert logic, but every change redraws all three tabs.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            eDeclarant_ex_R2 fThis = this;
            if (e.PropertyName == "IsOrganization" && !isworking)
            {
                isworking = true;
                // Accept path: the old type's data is cleared. The handler is then detached while
                // the radio pairs of all four tabs are set, because setting them can raise Checked
                // handlers that write IsOrganization back.
                if (CanChangeType(fThis.DataSource))
                {
                    DeleteInternalData(fThis.DataSource);
                    fThis.DataSource.PropertyChanged -= data_PropertyChanged;

                    fThis.rbOrgKZ.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizKZ.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.rbOrgForeign.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizForeign.IsChecked = !fThis.DataSource.IsOrganization;

                    fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;

                    fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;

                    fThis.DataSource.PropertyChanged += data_PropertyChanged;
                }
                else
                {
                    // Reject path: IsOrganization is flipped back with the handler detached, so
                    // the restore itself does not raise another prompt.
                    fThis.DataSource.PropertyChanged -= data_PropertyChanged;

                    // IsOrganization has just changed, whichever tab changed it, so the previous
                    // type is its negation. It is restored and every radio pair is set to match.
                    fThis.DataSource.IsOrganization = !fThis.DataSource.IsOrganization;
                    fThis.rbOrgKZ.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizKZ.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.rbOrgForeign.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizForeign.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;

                    fThis.DataSource.PropertyChanged += data_PropertyChanged;
                }

                // Cleared after both paths, so the next IsOrganization change from any instance is
                // handled again.
                isworking = false;
            }
            fThis.Redraw();
            fThis.RedrawRu();
            fThis.RedrawBl();
            // nameof yields "IsOrganization", so the identity-card options are recomputed on every
            // type change, including one that was reverted.
            if (e.PropertyName == nameof(fThis.DataSource.IsOrganization))
            {
                fThis.ApplyIdentityCardOptions();
            }
        }

        /// <summary>
        /// Shared Checked handler for the Kazakh and foreign radio pairs. Whichever radio of a pair
        /// fires, the Org radio's state becomes IsOrganization. Example: checking rbFizKZ unchecks
        /// rbOrgKZ, so IsOrganization becomes false.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }

            RadioButton item = sender as RadioButton;
            if (item == null)
            {
                return;
            }
            // Checked events raised while the control is still loading are ignored, so initial
            // IsChecked values from XAML or UpdateBindings do not rewrite the data.
            if (!item.IsLoaded)
            {
                return; 
            }

            if (item.Name == nameof(rbOrgKZ))
            {
                DataSource.IsOrganization = rbOrgKZ.IsChecked == true;
            }
            else if (item.Name == nameof(rbFizKZ))
            {
                DataSource.IsOrganization = rbOrgKZ.IsChecked == true;
            }
            else if (item.Name == nameof(rbOrgForeign))
            {
                DataSource.IsOrganization = rbOrgForeign.IsChecked == true;
            }
            else if (item.Name == nameof(rbFizForeign))
            {
                DataSource.IsOrganization = rbOrgForeign.IsChecked == true;
            }

            Redraw();
        }
       
        /// <summary>
        /// Expects Tag to hold a LayerManager. It returns to the layer below this control,
        /// identified by the control's Panel Z-index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Updates the Kazakh and foreign tabs. Branch expanders are only ever opened here, never
        /// closed. The Kazakh identity card is hidden when rbOrgKZ is checked.
        /// </summary>
        private void Redraw()
        {
            eDeclarant_ex_R2 fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
            {
                fThis.expander1.IsExpanded = true;
                fThis.expander1Foreign.IsExpanded = true;
            }

            if (fThis.rbOrgKZ.IsChecked == true)
            {
                fThis.eIdentityCardKZ.Visibility = Visibility.Collapsed;
            }
            else
            {
                fThis.eIdentityCardKZ.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// The Russian version reads IsOrganization from the data instead of from a radio button.
        /// </summary>
        private void RedrawRu()
        {
            eDeclarant_ex_R2 fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
            {
                fThis.expanderRu.IsExpanded = true;
            }

            if (fThis.DataSource.IsOrganization)
            {
                fThis.eIdentityCardRu.Visibility = Visibility.Collapsed;
            }
            else
            {
                fThis.eIdentityCardRu.Visibility = Visibility.Visible;
            }
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// After a participant is picked (Exec returns true), the branch fields are blanked so the
        /// previous participant's branch does not carry over. This requires
        /// BranchDescription.Address.Country to be non-null.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if ((AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU).Exec(DataSource, null)))
            {
                DataSource.BranchDescription.BIN = "";
                DataSource.BranchDescription.KPP = "";
                DataSource.BranchDescription.OrganizationName = "";
                DataSource.BranchDescription.ITN.RNN = "";
                DataSource.BranchDescription.Address.City = "";
                DataSource.BranchDescription.Address.Country.Code = "";
                DataSource.BranchDescription.Address.Country.Name = "";
                DataSource.BranchDescription.Address.PostalCode = "";
                DataSource.BranchDescription.Address.Region = "";
                DataSource.BranchDescription.Address.StreetHouse = "";
            }
        }

        /// <summary>
        /// Branches are listed only for the participant record matching the current Declarant. They
        /// are loaded in the catalog's default language and filtered by that participant's ID. A
        /// message box explains when no participant or no branch is found.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec recRUfrom = AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;

            if (recRUfrom != null)
            {
                sprFilials recFilial = (sprFilials)AppData.Dictionarys.GetDictionary(QueryConsts.Filials, AppData.Dictionarys.Catalog.DefaultLangugeID, recRUfrom.ID);
                if (recFilial.List.Count > 0)
                {
                    recFilial.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    System.Windows.MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Enter first pushes the sender's pending binding value to its source, then moves keyboard
        /// focus to the next element. It assumes the focused element is a UIElement.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (System.Windows.Input.Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)System.Windows.Input.Keyboard.FocusedElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }
            }
        }

        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(QueryConsts.Kato).Exec(DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(QueryConsts.sprCategory).Exec(DataSource, null);
        }

        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(QueryConsts.sprCategory).Exec(DataSource.BranchDescription, null);
        }

        /// <summary>
        /// True only when the foreign tab is selected and the parent GTD has resolution IN. Every
        /// other tab, or a Declarant without a GTD parent, goes to the participant directory.
        /// </summary>
        private bool IsKedenForeignTab()
        {
            if (TabControl.SelectedItem != TabIn)
                return false;

            GTD gtd = (DataSource as SaveObject)?.GetParentObject<GTD>();
            return gtd != null && gtd.Resolution == (int)DeclarationScope.IN;
        }

        /// <summary>
        /// Same lookup as the else branch of linkName_Click. The final -= removes the subscription
        /// UpdateBindings added, so the caller's own += leaves exactly one.
        /// </summary>
        private void OpenSprav()
        {
            object oldRow = DataSource;
            sprParticipantsVEDRec tmp = AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU).GetDictionaryRecord(oldRow) as sprParticipantsVEDRec;
            AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU).Exec(DataSource, tmp);
            UpdateBindings(this, DataSource, null);
            DataSource.PropertyChanged -= data_PropertyChanged;
        }

        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            DataSource.PropertyChanged -= data_PropertyChanged;
            if (IsKedenForeignTab())
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
            else
            {
                OpenSprav();
            }
            DataSource.PropertyChanged += data_PropertyChanged;
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(QueryConsts.Kato).Exec(DataSource.BranchDescription, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyIdentityCardOptions();
        }

        /// <summary>
        /// The identity card switches to the EEC document set only for a person inside a GTD whose
        /// resolution is IN. Example: an organization, or a person on an outbound GTD, gets false.
        /// </summary>
        private void ApplyIdentityCardOptions()
        {
            if (DataSource == null)
            {
                return;
            }

            GTD gtd = (DataSource as SaveObject)?.GetParentObject<GTD>();
            bool isEnterDeclarationRowType = gtd != null && gtd.Resolution == (int)DeclarationScope.IN;
            bool isForeignDeclarantInEecWorkflow = !DataSource.IsOrganization && isEnterDeclarationRowType;

            // The Kazakh card is an eIdentityCard_R2, so it needs the separate overload. Both
            // overloads turn off IsSprView and set UseEECIdentityDoc.
            ApplyIdentityCardOptionsR2(eIdentityCardKZ, isForeignDeclarantInEecWorkflow);
            ApplyIdentityCardOptions(eIdentityCardRu, isForeignDeclarantInEecWorkflow);
            ApplyIdentityCardOptions(eIdentityCardBl, isForeignDeclarantInEecWorkflow);
        }

        private static void ApplyIdentityCardOptions(eIdentityCard control, bool useEecDoc)
        {
            if (control == null)
            {
                return;
            }
            control.IsSprView = false;
            control.UseEECIdentityDoc = useEecDoc;
        }
        private static void ApplyIdentityCardOptionsR2(eIdentityCard_R2 control, bool useEecDoc)
        {
            if (control == null)
            {
                return;
            }
            control.IsSprView = false;
            control.UseEECIdentityDoc = useEecDoc;
        }

        private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(QueryConsts.Lang).Exec(null, null);
        }

        private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_ptnmatch.Contains(e.Text))
                e.Handled = true;
        }

        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(QueryConsts.Lang).Exec(DataSource, null);
        }

        /// <summary>
        /// Saves the current Declarant into the foreign-person directory. The row is copied, keyed
        /// by name, saved and placed into the in-memory list, in that order, and then focused so
        /// the grid shows it. An empty organization name stops with an error.
        /// </summary>
        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(DataSource.OrganizationName))
            {
                DXMessageBox.Show("Не заполненно поле организация", "Внимание", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sprForeignPersonsRec row = new sprForeignPersonsRec();
            row.Assign(DataSource);
            fSprForeignPersons.AssignExistingKeyByName(row);
            row.Save();
            fSprForeignPersons.ReplaceOrAddInMemory(row);
            view.FocusedRow = row;
        }

        /// <summary>
        /// Copies the focused directory row into the Declarant with data_PropertyChanged detached,
        /// so a changed IsOrganization does not prompt or clear data. The finally block reattaches
        /// the handler even if Assign throws.
        /// </summary>
        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            sprForeignPersonsRec row = GetFocusedForeignPersonRow();
            if (row == null || DataSource == null)
            {
                return;
            }

            DataSource.PropertyChanged -= data_PropertyChanged;
            try
            {
                DataSource.Assign(row);
            }
            finally
            {
                DataSource.PropertyChanged += data_PropertyChanged;
            }
        }

        /// <summary>
        /// Tries three ways to find the current row: FocusedRow, then FocusedRowData.Row, then the
        /// grid's focused row. Returns null when none of them is a foreign-person record.
        /// </summary>
        private sprForeignPersonsRec GetFocusedForeignPersonRow()
        {
            sprForeignPersonsRec row = view.FocusedRow as sprForeignPersonsRec;
            if (row != null)
            {
                return row;
            }

            row = view.FocusedRowData != null ? view.FocusedRowData.Row as sprForeignPersonsRec : null;
            if (row != null)
            {
                return row;
            }

            return grid.GetFocusedRow() as sprForeignPersonsRec;
        }

        /// <summary>
        /// Focuses the row under the mouse before the click is processed, so check-out and
        /// double-click act on the clicked row. Hits outside rows and handles below zero are
        /// ignored.
        /// </summary>
        private void grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource == null)
            {
                return;
            }

            TableViewHitInfo hitInfo = view.CalcHitInfo(originalSource);
            if (hitInfo == null || hitInfo.RowHandle < 0)
            {
                return;
            }

            sprForeignPersonsRec row = grid.GetRow(hitInfo.RowHandle) as sprForeignPersonsRec;
            if (row != null)
            {
                view.FocusedRow = row;
            }
        }

        /// <summary>
        /// Incremental search: the first directory row whose name contains the typed text,
        /// case-insensitive, gets focus. Example: typing "ab" focuses the first name containing
        /// "AB". Empty text leaves the focus where it is.
        /// </summary>
        private void eOrganizationNameIn_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(eOrganizationNameForeign.Text))
            {
                for (int i = 0; i < fSprForeignPersons.List.Count; i++)
                {
                    if (((sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationNameForeign.Text.ToUpper()))
                    {
                        view.FocusedRow = fSprForeignPersons.List[i];
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Enter commits the sender's binding and moves focus to the next control.
        /// </summary>
        private void eOrganizationNameIn_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void eOrganizationNameIn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void eOrganizationNameIn_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Opens the foreign-person lookup only when the double-click lands on a cell editor or
        /// text block, not on headers or empty space.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is CellEditor || e.OriginalSource is TextBlock)
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
        }

        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource, null);
        }

        /// <summary>
        /// Stores the tab index in DataSource.Tab so the next UpdateBindings reopens this tab.
        /// RefreshTabs then resets the ITN country program for the tab now selected.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (DataSource != null)
            {
                DataSource.Tab = TabControl.SelectedIndex;
                RefreshTabs();
            }


            RefreshITN();
        }

        /// <summary>
        /// The TD mode returns early so the TD-fixed country views are not overwritten. Otherwise
        /// the Russian tab sets RUSSIA and any other tab, including the foreign one, sets
        /// KAZAKHSTAN on both ITNs. It reads DataSource without a null check.
        /// </summary>
        private void RefreshTabs()
        {
            if (IsTD)
            {
                // Перадача не смываем CountryProgram.
                return;
            }

            if (TabControl.SelectedItem == TabRu)
            {
                DataSource.ITN.CountryProgram = CountryProgram.RUSSIA;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.RUSSIA;
            }
            else
            {
                DataSource.ITN.CountryProgram = CountryProgram.KAZAKHSTAN;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.KAZAKHSTAN;
            }
        }

        /// <summary>
        /// NoFindRNN is false only on the tab at index 0, which is the country tab in the rebuilt
        /// layouts; every later tab sets it to true.
        /// </summary>
        private void RefreshITN()
        {
            if (DataSource != null)
            {
                if (TabControl.SelectedIndex == 0)
                {
                    DataSource.ITN.NoFindRNN = false;
                }
                else
                {
                    DataSource.ITN.NoFindRNN = true;
                }
            }
        }

        /// <summary>
        /// Both Russian radios read rbOrgRu, so either event yields the same IsOrganization value.
        /// Only the Russian tab is redrawn here; data_PropertyChanged redraws the others.
        /// </summary>
        private void rbOrgRu_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }

            RadioButton item = sender as RadioButton;
            if (item != null && !item.IsLoaded)
            {
                return;
            }

            DataSource.IsOrganization = rbOrgRu.IsChecked == true;
            RedrawRu();
            
        }

        private void rbFizRu_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }

            RadioButton item = sender as RadioButton;
            if (item != null && !item.IsLoaded)
            {
                return;
            }

            DataSource.IsOrganization = rbOrgRu.IsChecked == true;
            RedrawRu();
        }

        private void expanderRu_Expanded(object sender, RoutedEventArgs e)
        {
            RedrawRu();
        }

        private void expanderRu_Collapsed(object sender, RoutedEventArgs e)
        {
            RedrawRu();
        }

        private void linkNameObRu_Click(object sender, RoutedEventArgs e)
        {
            eITNRuOb.OpenRuSpr();
        }

        /// <summary>
        /// On the foreign KEDEN tab the Declarant goes into the foreign-person directory; on any
        /// other tab it goes into the participant directory through the Kazakh add path.
        /// </summary>
        private void bAddVedForeign_Click(object sender, RoutedEventArgs e)
        {
            if (IsKedenForeignTab())
            {
                bCheckIn_Click(sender, e);
            }
            else
            {
                bAddVedKz_Click(sender, e);
            }
        }

        /// <summary>
        /// Validates the Declarant in order: name, then RNN or BIN, then duplicates, then name
        /// uniqueness. It then creates a participant and, when a branch name is set, a branch
        /// record, and finally applies the new participant through the directory. Each failed check
        /// shows a warning and stops.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            //Наименование
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                System.Windows.MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //РНН\ИИН
            if (!DataSource.ITN.IsBiNinsteadOfRnn)
            {
                if (DataSource.ITN.RNN == null || DataSource.ITN.RNN.Trim() == "")
                {
                    System.Windows.MessageBox.Show("РНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (DataSource.ITN.RNN.Length < 12)
                {
                    System.Windows.MessageBox.Show("РНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            else
            {
                if (DataSource.ITN.BIN == null || DataSource.ITN.BIN.Trim() == "")
                {
                    System.Windows.MessageBox.Show("БИН\\ИИН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (DataSource.ITN.BIN.Length < 12)
                {
                    System.Windows.MessageBox.Show("БИН\\ИИН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // проверяем наличие РНН в справочнике
            sprParticipantsVED spar1 = (sprParticipantsVED)(AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU));
            // The duplicate check is chosen by whether RNN is filled, not by the mode flag above.
            // A non-empty RNN is compared against directory RNNs; otherwise BIN is compared
            // against directory BINs.
            if (!string.IsNullOrEmpty(DataSource.ITN.RNN))
            {
                foreach (var element in spar1.List)
                {
                    if (((sprParticipantsVEDRec)element).ITN.RNN != null)
                        if (((sprParticipantsVEDRec)element).ITN.RNN == DataSource.ITN.RNN)
                        {
                            System.Windows.MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой РНН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                }
            }
            else
            {
                foreach (var element in spar1.List)
                {
                    if (((sprParticipantsVEDRec)element).ITN.BIN != null)
                        if (((sprParticipantsVEDRec)element).ITN.BIN == DataSource.ITN.BIN)
                        {
                            System.Windows.MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                }
            }

            // проверяем уникальность наименования
            foreach (var element in spar1.List)
            {
                if (((sprParticipantsVEDRec)element).Name == DataSource.OrganizationName)
                {
                    System.Windows.MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            sprParticipantsVEDRec recNewVed = new sprParticipantsVEDRec();
            recNewVed.NameLang = AppData.Dictionarys.Catalog.DefaultLangugeID;

            recNewVed.Name = DataSource.OrganizationName;
            recNewVed.KrName = DataSource.ShortName;

            recNewVed.IdentityCard.Assign(DataSource.IdentityCard);

            GTD gtd = (DataSource as SaveObject)?.GetParentObject<GTD>();
            bool isEnterDeclarationRowType = gtd != null && gtd.Resolution == (int)DeclarationScope.IN;
            // For a GTD with resolution IN, the identity-card type and name move into the EEC
            // fields, and the ordinary fields are blanked.
            if (isEnterDeclarationRowType && DataSource.IdentityCard != null)
            {
                recNewVed.IdentityCardTypeEEC = DataSource.IdentityCard.IdentityCardType;
                recNewVed.IdentityCardNameEEC = DataSource.IdentityCard.IdentityCardName;

                recNewVed.IdentityCard.IdentityCardType = String.Empty;
                recNewVed.IdentityCard.IdentityCardName = String.Empty;
            }

            recNewVed.BIN = DataSource.BIN;
            recNewVed.OKPO = DataSource.OKPO;
            //Язык

            object tmpObj = AppData.Dictionarys.GetDictionary(QueryConsts.Lang).Find("ISO6391", DataSource.NameLang);
            if (tmpObj == null)
            {
                recNewVed.NameLang = 0;
            }
            else
            {
                recNewVed.NameLang = ((sprLanguageRec)tmpObj).ID;
            }

            recNewVed.Address.Assign(DataSource.Address);
            recNewVed.ITN.Assign(DataSource.ITN);
            recNewVed.IsFiz = !DataSource.IsOrganization;
            recNewVed.IsRussian = false;

            
            // The record is added to both OriginalList and List before it is saved, so the
            // directory shows it at once.
            spar1.OriginalList.Add(recNewVed); spar1.List.Add(recNewVed);
            recNewVed.ITN.CountryProgram = CountryProgram.KAZAKHSTAN;



            recNewVed.Save();  

            // A branch record is created only when the branch name is non-blank. It is built after
            // recNewVed.Save(), so OrgID reads the participant's ID as it stands after saving, and
            // it is added to FullList, OriginalList and List before its own Save.
            if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
            {
                //добавим филиал  BranchDescription
                sprFilials spar22 = (sprFilials)(AppData.Dictionarys.GetDictionary(QueryConsts.Filials));

                sprFilialRec rec = new sprFilialRec();
                rec.Lang = spar1.Language;
                rec.OrgID = recNewVed.ID;
                rec.Name = DataSource.BranchDescription.OrganizationName;
                rec.Addr.Assign(DataSource.BranchDescription.Address);
                rec.KPP = DataSource.BranchDescription.KPP;
                rec.ITN.Assign(DataSource.BranchDescription.ITN);
                rec.BIN = DataSource.BranchDescription.BIN;
                rec.NameLang = DataSource.BranchDescription.NameLang;
                
                rec.ITN.CountryProgram = CountryProgram.KAZAKHSTAN;
                spar22.FullList.Add(rec);

                spar22.OriginalList.Add(rec); spar22.List.Add(rec);
                rec.Save();
            }
            // Opens or applies the participant directory with the new record preselected, which
            // fills the Declarant from it.
            spar1.Exec(DataSource, recNewVed);
        }

        /// <summary>
        /// Russian add path. The INN must be exactly 10 or 12 characters and unique among RuIIN
        /// values, and the name must be unique. Example: 10 or 12 characters pass; 11 is rejected.
        /// </summary>
        private void bAddVedRu_Click(object sender, RoutedEventArgs e)
        {
            //Наименование
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                System.Windows.MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //ИИН (не может быть)РНН
            if (DataSource.ITN.RuIIN == null || DataSource.ITN.RuIIN.Trim() == "")
            {
                System.Windows.MessageBox.Show("ИНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (DataSource.ITN.RuIIN.Length != 10 && DataSource.ITN.RuIIN.Length != 12)
            {
                System.Windows.MessageBox.Show("ИНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // проверяем уникальность ИИН
            sprParticipantsVED spar1 = (sprParticipantsVED)(AppData.Dictionarys.GetDictionary(QueryConsts.ParticipantsRU));

            foreach (var element in spar1.List)
            {
                if (((sprParticipantsVEDRec)element).ITN.RuIIN == DataSource.ITN.RuIIN)
                {
                    System.Windows.MessageBox.Show("ИНН не уникальный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // проверяем уникальность наименования
            foreach (var element in spar1.List)
            {
                if (((sprParticipantsVEDRec)element).Name == DataSource.OrganizationName)
                {
                    System.Windows.MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // BeginRussian and EndRussian bracket every directory change. The finally block makes
            // EndRussian run even if Save or Exec throws.
            spar1.BeginRussian();
            try
            {
                sprParticipantsVEDRec recNewVed = new sprParticipantsVEDRec();
                recNewVed.NameLang = AppData.Dictionarys.Catalog.DefaultLangugeID;
                recNewVed.Name = DataSource.OrganizationName;
                recNewVed.KrName = DataSource.ShortName;
                recNewVed.IdentityCard.Assign(DataSource.IdentityCard);
                recNewVed.OKPO = DataSource.OKPO;
                //Язык

                object tmpObj = AppData.Dictionarys.GetDictionary(QueryConsts.Lang).Find("ISO6391", DataSource.NameLang);
                if (tmpObj == null)
                {
                    recNewVed.NameLang = 0;
                }
                else
                {
                    recNewVed.NameLang = ((sprLanguageRec)tmpObj).ID;
                }

                recNewVed.Address.Assign(DataSource.Address);
                recNewVed.ITN.Assign(DataSource.ITN);
                recNewVed.IsFiz = !DataSource.IsOrganization;
                // IsRussian and the RUSSIA country program mark this participant as Russian, which
                // the Kazakh path sets to false and KAZAKHSTAN.
                recNewVed.IsRussian = true;
                spar1.List.Add(recNewVed);
                recNewVed.ITN.CountryProgram = CountryProgram.RUSSIA;
                recNewVed.Save();
                if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
                {
                    //добавим филиал  BranchDescription
                    sprFilials spar22 = (sprFilials)(AppData.Dictionarys.GetDictionary(QueryConsts.Filials));

                    sprFilialRec rec = new sprFilialRec();
                    rec.Lang = spar1.Language;
                    rec.OrgID = recNewVed.ID;
                    rec.Name = DataSource.BranchDescription.OrganizationName;
                    rec.Addr.Assign(DataSource.BranchDescription.Address);
                    rec.KPP = DataSource.BranchDescription.KPP;
                    rec.ITN.Assign(DataSource.BranchDescription.ITN);
                    rec.NameLang = DataSource.BranchDescription.NameLang;

                    rec.ITN.CountryProgram = CountryProgram.RUSSIA;
                    spar22.FullList.Add(rec);
                    spar22.OriginalList.Add(rec); spar22.List.Add(rec);
                    rec.Save();
                }
                spar1.Exec(DataSource, recNewVed);
            }
            finally
            {
                spar1.EndRussian();
            }
        }

        private void bAddVedBl_Click(object sender, RoutedEventArgs e)
        {

        }

        private void linkNameObBl_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Both Belarusian radios read rbOrgBl, so either Checked event yields the same
        /// IsOrganization value.
        /// </summary>
        private void rbOrgBl_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }

            RadioButton item = sender as RadioButton;
            if (item != null && !item.IsLoaded)
            {
                return;
            }

            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Same rule as RedrawRu, applied to the Belarusian expander and identity card.
        /// </summary>
        private void RedrawBl()
        {
            eDeclarant_ex_R2 fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
            {
                fThis.expanderBl.IsExpanded = true;
            }

            if (fThis.DataSource.IsOrganization)
            {
                fThis.eIdentityCardBl.Visibility = Visibility.Collapsed;
            }
            else
            {
                fThis.eIdentityCardBl.Visibility = Visibility.Visible;
            }
        }

        private void expanderBl_Expanded(object sender, RoutedEventArgs e)
        {
            RedrawBl();
        }

        private void expanderBl_Collapsed(object sender, RoutedEventArgs e)
        {
            RedrawBl();
        }

        private void rbFizBl_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }

            RadioButton item = sender as RadioButton;
            if (item != null && !item.IsLoaded)
            {
                return;
            }

            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Clears the branch and collapses both Kazakh-tab expanders. Redraw reopens them only if
        /// BranchDescription still reports non-empty.
        /// </summary>
        private void btClick_ClearFilialInfo(object sender, RoutedEventArgs e)
        {
            this.DataSource.BranchDescription.Clear();
            this.expander1.IsExpanded = false;
            this.expander1Foreign.IsExpanded = false;
            Redraw();
        }

        private void Hyperlink_OnClick_openSprVED(object sender, RoutedEventArgs e)
        {
        }

        private void Hyperlink_OnClick_openSprBranch(object sender, RoutedEventArgs e)
        {
            // Reuses the branch lookup by raising the linkNameOb hyperlink's click.
            this.linkNameOb.DoClick();
        }
    }
}
