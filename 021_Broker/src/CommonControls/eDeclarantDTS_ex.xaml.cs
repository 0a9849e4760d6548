/*
 * Edits a Declarant in a WPF control. Assigning DataSource runs DataSourceChanged, which moves the
 * control's PropertyChanged subscription to the new declarant, rebinds every editor to it and to
 * its address and branch description, and redraws. Switching between organization and individual
 * reaches data_PropertyChanged, which asks before clearing data the new type does not use and
 * restores the old type if the user refuses. The link and button handlers fill the declarant from
 * the participants dictionary or add it there, then rebind by resetting DataSource. The static
 * fThis and isworking fields are shared by all instances.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Broker.CommonControls
{
    /// <summary>
    /// Interaction logic for eDeclarantDTS_ex.xaml
    /// </summary>
    public partial class eDeclarantDTS_ex : UserControl
    {
        /// <summary>
        /// The field is static and is reassigned on every DataSource change.
        /// </summary>
        static eDeclarantDTS_ex fThis = null;
        /// <summary>
        /// Shared by every instance and set while data_PropertyChanged handles an IsOrganization
        /// change, so the writes it makes to confirm or undo the switch do not run the prompt
        /// again.
        /// </summary>
        static bool isworking = false;
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback; that
        /// callback, not the property setter, does all the rebinding.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Adapts the embedded identity card editor for a declarant. Its document name becomes
        /// read-only, and the organization combo is collapsed. The label beside the combo is found
        /// by its text among the children of the combo's parent Panel and collapsed too, stopping
        /// at the first match.
        /// </summary>
        public eDeclarantDTS_ex()
        {
            InitializeComponent();

            eIdentityCard.eNameDoc.IsReadOnly = true;
            eIdentityCard.cbOrgDoc.Visibility = System.Windows.Visibility.Collapsed;
            foreach (var ui in (eIdentityCard.cbOrgDoc.Parent as Panel).Children)
            {
                var tb = ui as TextBlock;
                if (tb != null && tb.Text != null && tb.Text.Contains("Наименование организации"))
                {
                    tb.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                }
            }
            eIdentityCard.ShowCountryCode();
        }

        /// <summary>
        /// Runs once per type before any instance exists, so DataSourceProperty is registered
        /// before XAML or code assigns DataSource.
        /// </summary>
        static eDeclarantDTS_ex()
        {
            var datasourceproperty = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Declarant), typeof(eDeclarantDTS_ex), datasourceproperty);
        }

        public Declarant DataSource
        {
            get { return (Declarant)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


        /// <summary>
        /// Read only by Redraw. When true, the type radio buttons, identity card, contacts and
        /// branch expanders are collapsed whatever the declarant's type.
        /// </summary>
        public bool IsSeller { get; set; } = false;

        /// <summary>
        /// WPF calls this only when the value actually changes. It detaches from the previous
        /// declarant. For a non-null new one it syncs the radio buttons, subscribes, rebuilds each
        /// editor binding with the declarant or one of its sub-objects as a fixed Source, and
        /// redraws. The contacts and branch bindings capture declarant.Address and
        /// declarant.BranchDescription as they are at this moment, so replacing those objects later
        /// leaves the editors on the old ones until DataSource is reassigned.
        /// </summary>
        static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Points the static field at whichever control changed last; the instance handlers
            // below work on their own instance instead.
            fThis = (eDeclarantDTS_ex)sender;

            Declarant old = e.OldValue as Declarant;
            if (old != null)
            {
                old.PropertyChanged -= fThis.data_PropertyChanged;
            }

            // Setting null, as UpdateBindings does, leaves the old bindings in place and skips
            // Redraw.
            if (e.NewValue == null)
                return;

            Declarant declarant = (Declarant)e.NewValue;

            // The radio buttons are set before subscribing, so any IsOrganization write this
            // causes is not handled by data_PropertyChanged.
            fThis.rbOrg.IsChecked = declarant.IsOrganization;
            fThis.rbFiz.IsChecked = !declarant.IsOrganization;

            declarant.PropertyChanged += fThis.data_PropertyChanged;
            Binding binding = new Binding("OrganizationName") { Source = declarant, Mode = BindingMode.TwoWay };
            fThis.eOrganizationName.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("ShortName") { Source = declarant, Mode = BindingMode.TwoWay };
            fThis.eKrName.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("ITN.BIN") { Source = declarant, Mode = BindingMode.TwoWay };
            fThis.eBIN.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("ContractorIndicatorInt") { Source = declarant, Mode = BindingMode.TwoWay };
            fThis.cbContractorIndicator.SetBinding(Selector.SelectedIndexProperty, binding);
            binding = new Binding("Address") { Source = declarant, Mode = BindingMode.TwoWay };
            fThis.eAddress.SetBinding(eAddressExtended.DataSourceProperty, binding);
            binding = new Binding("IdentityCard") { Source = declarant, Mode = BindingMode.TwoWay };
            fThis.eIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, binding);
            // Contacts live under the address, and the Contacts control receives them as its
            // DataContext.
            binding = new Binding("Contacts") { Source = declarant.Address, Mode = BindingMode.TwoWay };
            fThis.eContacts.SetBinding(Contacts.DataContextProperty, binding);
            binding = new Binding("OrganizationName") { Source = declarant.BranchDescription, Mode = BindingMode.TwoWay };
            fThis.eNameOb.SetBinding(TextEdit.EditValueProperty, binding);
            binding = new Binding("Address") { Source = declarant.BranchDescription, Mode = BindingMode.TwoWay };
            fThis.eAddressObosob.SetBinding(eAddressExtended.DataSourceProperty, binding);

            fThis.Redraw();
        }

        /// <summary>
        /// Reacts to IsOrganization changes, such as the write rbOrg_Checked makes, after the flag
        /// has already changed. If nothing would be lost, or the user agrees, that data is cleared
        /// and the radio buttons follow the flag. Otherwise the flag is set back from rbOrg and
        /// both buttons are toggled. Any other property change only redraws.
        /// </summary>
        void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            eDeclarantDTS_ex fThis = this;
            if (e.PropertyName == "IsOrganization" && !isworking)
            {
                isworking = true;
                if (CanChangeType(fThis.DataSource))
                {
                    DeleteInternalData(fThis.DataSource);
                    // The handler is removed while the radio buttons change, so a Checked-driven
                    // write to IsOrganization is not handled here a second time.
                    fThis.DataSource.PropertyChanged -= data_PropertyChanged;
                    fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.DataSource.PropertyChanged += data_PropertyChanged;
                }
                else
                {
                    fThis.DataSource.PropertyChanged -= data_PropertyChanged;
                    // Example: rbOrg was checked, IsOrganization became true, and the user
                    // answered No. The flag is set to !true, which is false, and rbOrg is toggled
                    // back to unchecked.
                    fThis.DataSource.IsOrganization = !fThis.rbOrg.IsChecked == true;
                    fThis.rbOrg.IsChecked = !fThis.rbOrg.IsChecked;
                    fThis.rbFiz.IsChecked = !fThis.rbFiz.IsChecked;
                    fThis.DataSource.PropertyChanged += data_PropertyChanged;
                }

                isworking = false;
            }

            fThis.Redraw();
        }

        /// <summary>
        /// True when the declarant holds no data tied to the type being left; otherwise the user's
        /// answer decides.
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
        /// This runs after the flag has flipped, so it inspects the data of the type being left. A
        /// declarant that is now an organization is checked for identity card data, and one that is
        /// now an individual is checked for branch data.
        /// </summary>
        private static bool HasInternalData(Declarant data)
        {
            if (data.IsOrganization)
                return !data.IdentityCard.IsEmpty();

            return !data.BranchDescription.IsEmpty();
        }

        /// <summary>
        /// A Yes/No box asks the question. It names passport data when the declarant is now an
        /// organization and branch data otherwise. Any answer but Yes counts as refusal.
        /// </summary>
        private static bool isUserAcceptDelete(Declarant data)
        {
            string message = data.IsOrganization ? "Вы действительно хотите удалить паспортные данные?" : "Вы действительно хотите удалить данные по филиалам?";
            return MessageBox.Show(message, "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Clears the same part that HasInternalData inspected, chosen by the current flag.
        /// </summary>
        private static void DeleteInternalData(Declarant data)
        {
            if (data.IsOrganization)
            {
                data.IdentityCard.Clear();
                return;
            }

            data.BranchDescription.Clear();
        }

        /// <summary>
        /// Does nothing until DataSource is set. Otherwise the identity card shows only for
        /// individuals and the branch expander only for organizations, and the branch expander
        /// opens whenever branch data exists. Redraw runs after each DataSource change, property
        /// change, type switch, expand, collapse and on load.
        /// </summary>
        private void Redraw()
        {
            if (DataSource == null)
                return;

            if(IsSeller)
            {
                rbOrg.Visibility = System.Windows.Visibility.Collapsed;
                rbFiz.Visibility = System.Windows.Visibility.Collapsed;
                eIdentityCard.Visibility = System.Windows.Visibility.Collapsed;
                expanderContacts.Visibility = System.Windows.Visibility.Collapsed;
                expanderBranch.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                eIdentityCard.Visibility = DataSource.IsOrganization ? Visibility.Collapsed : Visibility.Visible;

                var parentResolution = ResolveParentResolution();
                // An individual under a parent with the EAEU resolution gets UseEECIdentityDoc; an
                // organization, or any other resolution, clears it.
                bool parentIsEEC = parentResolution == (int)Resolutions.EAEU;
                eIdentityCard.UseEECIdentityDoc = !(DataSource.IsOrganization) && parentIsEEC;

                expanderBranch.Visibility = DataSource.IsOrganization ? Visibility.Visible : Visibility.Collapsed;
                if (!DataSource.BranchDescription.IsEmpty())
                {
                    expanderBranch.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Looks for the resolution in this order: the fdt of a DTS1 that owns the declarant, then
        /// a GTD that owns that DTS1, then any GTD ancestor found by GetParentObject. It falls back
        /// to AnyCountry when none of these exists.
        /// </summary>
        private int ResolveParentResolution()
        {
            var dts = DataSource?.MainObject as BrokerDataClasses.DTS.DTS1;
            if (dts != null)
            {
                if (dts.fdt != null)
                {
                    return dts.fdt.Resolution;
                }
                var gtd = dts.MainObject as GTD;
                if (gtd != null)
                {
                    return gtd.Resolution;
                }
            }

            var parentGtd = DataSource?.GetParentObject<GTD>();
            if (parentGtd != null)
            {
                return parentGtd.Resolution;
            }

            return (int)Resolutions.AnyCountry;
        }

        /// <summary>
        /// Handles the type radio buttons. Events from a button that is not loaded yet are ignored,
        /// so they cannot overwrite the declarant's flag. The flag is always read from rbOrg,
        /// whichever button raised the event.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
                return;

            var rb = sender as RadioButton;
            if (rb == null)
                return;

            if (!rb.IsLoaded)
                return;

            DataSource.IsOrganization = rbOrg.IsChecked == true;
            Redraw();
        }

        /// <summary>
        /// Enter acts like Tab: Utils.RefreshBinding is called with the sender first, and then
        /// focus moves to the next element.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (System.Windows.Input.Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }
        /// <summary>
        /// Looks up the participants record matching the declarant and passes both to the
        /// dictionary's Exec. The handler is detached first, so the property writes Exec makes do
        /// not trigger the type-change prompt. UpdateBindings resets DataSource, which subscribes
        /// again, so the final remove-then-add leaves exactly one subscription.
        /// </summary>
        private void linkName_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
                return;

            DataSource.PropertyChanged -= data_PropertyChanged;

            var arg = DataSource as object;
            sprParticipantsVED Dict = AppData.Dictionarys.GetDictionary(20) as sprParticipantsVED;
            sprParticipantsVEDRec dr = Dict.GetDictionaryRecord(arg) as sprParticipantsVEDRec;
            Dict.Exec(DataSource, dr);
            UpdateBindings();

            DataSource.PropertyChanged -= data_PropertyChanged;
            DataSource.PropertyChanged += data_PropertyChanged;
        }

        /// <summary>
        /// Runs the same steps as linkName_Click, started from the BIN link.
        /// </summary>
        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
                return;

            DataSource.PropertyChanged -= data_PropertyChanged;

            var arg = DataSource as object;
            sprParticipantsVED Dict = AppData.Dictionarys.GetDictionary(20) as sprParticipantsVED;
            sprParticipantsVEDRec dr = Dict.GetDictionaryRecord(arg) as sprParticipantsVEDRec;
            Dict.Exec(DataSource, dr);
            UpdateBindings();

            DataSource.PropertyChanged -= data_PropertyChanged;
            DataSource.PropertyChanged += data_PropertyChanged;
        }

        /// <summary>
        /// A dependency property runs its callback only on a real change, so passing through null
        /// forces DataSourceChanged to rebuild the bindings and redraw for the same declarant.
        /// </summary>
        private void UpdateBindings()
        {
            Declarant d = DataSource;
            DataSource = null;
            DataSource = d;
        }

        /// <summary>
        /// Each entry is a single digit.
        /// </summary>
        private readonly string[] _ptnmatch = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0"};

        /// <summary>
        /// Rejects any composed text that is not exactly one digit. For example, "a" or a
        /// two-character composition "12" is marked handled and never reaches eBIN.
        /// </summary>
        private void eBIN_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_ptnmatch.Contains(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Adds the declarant to the participants dictionary. It needs a non-blank name and a
        /// BIN/IIN of at least 12 characters after trimming, so " 12345678901 " (11 characters) is
        /// refused. It also rejects an exact BIN or name match already in the list. The new record
        /// copies the name, short name, identity card, address and ITN, is added to both lists,
        /// saved, and then applied back to the declarant through Exec.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(DataSource?.OrganizationName))
            {
                MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string bin = DataSource.ITN?.BIN;
            if (string.IsNullOrWhiteSpace(bin) || bin.Trim().Length < 12)
            {
                MessageBox.Show("БИН/ИИН не заполнен или не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            sprParticipantsVED dict = AppData.Dictionarys.GetDictionary(20) as sprParticipantsVED;
            foreach (sprParticipantsVEDRec vedRec in dict.List)
            {
                // The null check keeps records without a BIN from matching. The comparison is
                // exact, so a value with surrounding spaces counts as different.
                if (vedRec.ITN.BIN != null && vedRec.ITN.BIN == DataSource.ITN.BIN)
                {
                    MessageBox.Show("Такой БИН/ИИН уже есть в справочнике!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            foreach (sprParticipantsVEDRec vedRec in dict.List)
            {
                if (vedRec.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            sprParticipantsVEDRec newVEDRec = new sprParticipantsVEDRec();

            newVEDRec.NameLang = (int)LanguageCodesISO6392.rus;
            newVEDRec.Name = DataSource.OrganizationName;
            newVEDRec.KrName = DataSource.ShortName;
            newVEDRec.IdentityCard.Assign(DataSource.IdentityCard);
            newVEDRec.Address.Assign(DataSource.Address);
            newVEDRec.ITN.Assign(DataSource.ITN);
            newVEDRec.IsFiz = !DataSource.IsOrganization;
            newVEDRec.IsRussian = false;

            dict.OriginalList.Add(newVEDRec);
            dict.List.Add(newVEDRec);

            // This is set after Assign copied the declarant's ITN and before Save, so this value
            // is the one saved.
            newVEDRec.ITN.CountryProgram = CountryProgram.Kazakhstan;

            newVEDRec.Save();
            dict.Exec(DataSource, newVEDRec);
        }

        /// <summary>
        /// Branch lookup needs the declarant to be in the participants dictionary. The record's ID
        /// selects the branch dictionary loaded in Russian, and Exec runs on the branch description
        /// only if that list has entries; otherwise an information box is shown.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec vedrec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            if (vedrec != null)
            {
                sprFilials Dict = AppData.Dictionarys.GetDictionary(21, (int)LanguageCodesISO6392.rus, vedrec.ID) as sprFilials;
                if (Dict.List.Count > 0)
                {
                    Dict.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Empties the branch data, collapses the expander, then redraws.
        /// </summary>
        private void btClick_ClearBranchInfo(object sender, RoutedEventArgs e)
        {
            DataSource.BranchDescription.Clear();
            expanderBranch.IsExpanded = false;
            Redraw();
        }

        /// <summary>
        /// The hyperlinks reuse the link handlers unchanged.
        /// </summary>
        private void Hyperlink_OnClick_openSprVED(object sender, RoutedEventArgs e)
        {
            linkName_Click(sender, e);
        }

        private void Hyperlink_OnClick_openSprBranch(object sender, RoutedEventArgs e)
        {
            linkNameOb_Click(sender, e);
        }

        /// <summary>
        /// Expanding, collapsing and loading all refresh the layout through Redraw.
        /// </summary>
        private void expander_Expanded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void expander_Collapsed(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }
    }
}
