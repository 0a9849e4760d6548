/*
 * A WPF user control that edits a Declarant across tabs for different country programs, plus a
 * foreign-persons grid. Setting DataSource runs DataSourceChanged, which rebuilds the tabs, binds
 * the editors two-way to the Declarant, its BranchDescription and its Address, and subscribes
 * data_PropertyChanged. When the organization/person choice changes, data_PropertyChanged asks
 * whether to clear data that no longer fits, keeps all radio pairs and identity-card editors in
 * step, and redraws each tab. Link and button handlers open reference dictionaries, copy records
 * into the Declarant, or save the Declarant as new participant, branch or foreign-person records.
 * The static fThis and isworking fields are shared by every instance of the control.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using CommonControl;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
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
    /// Логика взаимодействия для eDeclarant_ex.xaml
    /// </summary>
    public partial class eDeclarant_ex : UserControl
    {
        /// <summary>
        /// Fills the foreign-persons grid from the dictionary list and focuses its first row when
        /// the list has any. The dictionary lookup and eITN3's flag are skipped in the designer.
        /// eITN2 and eITN2Foreign get RnnAsLink = false in both cases.
        /// </summary>
        public eDeclarant_ex()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                fSprForeignPersons = (sprForeignPersons)AppData.Dictionarys.GetDictionary(DictionaryID.ForeignPersons);
                grid.ItemsSource = fSprForeignPersons.List;
                // With an empty list, FocusedRow is left unset, so bCheckOut_Click finds no
                // focused row and does nothing.
                if (fSprForeignPersons.List.Count > 0) view.FocusedRow = fSprForeignPersons.List[0];

                eITN3.RnnAsLink = false;
            }

            eITN2.RnnAsLink = false;
            eITN2Foreign.RnnAsLink = false;
        }

        public bool IsTD { get; set; }

        /// <summary>
        /// Registers DataSource with DataSourceChanged as its change callback. The metadata gives
        /// no default value, so DataSource starts as null until a caller sets it.
        /// </summary>
        static eDeclarant_ex()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Declarant), typeof(eDeclarant_ex), metadata);
        }

        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Static, so it is shared by all instances and overwritten on every DataSource change of
        /// any eDeclarant_ex.
        /// </summary>
        private static eDeclarant_ex fThis;
        /// <summary>
        /// Static re-entry guard for data_PropertyChanged. Because it is shared, it blocks the
        /// handler of every instance while one instance is working.
        /// </summary>
        private static bool isworking = false;

        private sprForeignPersons fSprForeignPersons;
        /// <summary>
        /// The ten single digits, matched against the whole TextCompositionEventArgs.Text in
        /// eBIN1_PreviewTextInput.
        /// </summary>
        private readonly string[] _ptnmatch = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };

        /// <summary>
        /// Runs after the DataSource value has changed, so DataSource and MaxCapacity already see
        /// the new Declarant. It is also called directly by UpdateBundings with the same object as
        /// old and new value.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // fThis is static, so it always holds the control whose DataSource was set last.
            fThis = (eDeclarant_ex)sender;
            // Detached while the tab items are rebuilt, so Clear, Insert and SelectedItem do not
            // write DataSource.Tab or run RefreshTabs. It is attached again before SelectedIndex
            // is restored from data.Tab.
            fThis.TabControl.SelectionChanged -= fThis.TabControl_SelectionChanged;
            if (!fThis.IsTD)
            {
                // Outside TD mode the tab list is rebuilt on every change. For Kazakhstan it
                // becomes [TabKz, TabIn], for Russian it becomes [TabRu, TabIn], and for any other
                // CountryProgram it stays empty.
                fThis.TabControl.Items.Clear();

                if (AppData.CountryProgram == CountryProgram.Kazakhstan)
                {
                    fThis.TabControl.Items.Add(fThis.TabIn);

                    fThis.TabControl.Items.Insert(0, fThis.TabKz);
                    fThis.TabControl.SelectedItem = fThis.TabKz;
                }
                else if (AppData.CountryProgram == CountryProgram.Russian)
                {
                    fThis.TabControl.Items.Add(fThis.TabIn);

                    fThis.TabControl.Items.Insert(0, fThis.TabRu);
                    fThis.TabControl.SelectedItem = fThis.TabRu;

                    // eITN3 is hidden, not collapsed, so its space stays reserved. eAddressIn gets
                    // a fixed margin of 10,211 in the Russian layout.
                    fThis.eITN3.Visibility = Visibility.Hidden;
                    fThis.eAddressIn.Margin = new Thickness(10, 211, 0, 0);
                }
            }
            else
            {
                // In TD mode the existing tabs are kept and each ITN editor is set to its country
                // view instead.
                fThis.eITN1.SetView(CountryProgram.Kazakhstan);
                fThis.eITN2.SetView(CountryProgram.Kazakhstan);

                fThis.eITNRu. SetView(CountryProgram.Russian);
                fThis.eITNRuOb.SetView(CountryProgram.Russian);

                fThis.eITNBl.SetView(CountryProgram.Belarus);
                fThis.eITNBlOb.SetView(CountryProgram.Belarus);
            }
            fThis.TabControl.SelectionChanged += fThis.TabControl_SelectionChanged;

            // This check runs after the tab rebuild, so a null value still leaves the tabs rebuilt
            // before the exception.
            if (e.NewValue == null)
                throw new Exception("eDeclarant.DataSource не может быть null.");

            if (e.NewValue is Declarant)
            {
                // Same object as fThis here; the rest of the method works through uc.
                eDeclarant_ex uc = (eDeclarant_ex)sender;
                Declarant data = (Declarant)e.NewValue;
                if (e.OldValue is Declarant)
                {
                    ((Declarant)e.OldValue).PropertyChanged -= uc.data_PropertyChanged;
                }
                // Eight name fields share the one length limit from MaxCapacity, which is either
                // 50 or 120 depending on the main object and the transition flags.
                uc.eKrName.MaxLength = uc.MaxCapacity;
                uc.eKrNameRu.MaxLength = uc.MaxCapacity;
                uc.eKrNameIn.MaxLength = uc.MaxCapacity;
                uc.eNameOb.MaxLength = uc.MaxCapacity;
                uc.eNameObRu.MaxLength = uc.MaxCapacity;
                uc.eKrNameBl.MaxLength = uc.MaxCapacity;
                uc.eNameObBl.MaxLength = uc.MaxCapacity;
                uc.eNameObForeign.MaxLength = uc.MaxCapacity;

                // All four radio pairs show the same value, because every tab edits the same
                // IsOrganization. Setting IsChecked here can raise the Checked handlers, which
                // return early while a button is not yet loaded.
                uc.rbOrg.IsChecked = data.IsOrganization;
                uc.rbFiz.IsChecked = !data.IsOrganization;
                
                uc.rbOrgForeign.IsChecked = data.IsOrganization;
                uc.rbFizForeign.IsChecked = !data.IsOrganization;

                uc.rbOrgRu.IsChecked = data.IsOrganization;
                uc.rbFizRu.IsChecked = !data.IsOrganization;

                uc.rbOrgBl.IsChecked = data.IsOrganization;
                uc.rbFizBl.IsChecked = !data.IsOrganization;
                

                // SelectionChanged is attached again by now, so a change of index runs
                // TabControl_SelectionChanged. That handler writes the index back to data.Tab and
                // calls RefreshTabs.
                uc.TabControl.SelectedIndex = data.Tab;
                // Each Redraw reads BranchDescription from DataSource, so it expects the new
                // Declarant and its BranchDescription to be non-null.
                uc.Redraw();
                uc.RedrawRu();
                uc.RedrawBl();

                // Removes the third indicator choice from all four combo boxes. This runs only while
                // the lists still hold that item, so it is removed once.
                if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2 && uc.cbContractorIndicator.Items.Count > 2)
                {
                    uc.cbContractorIndicator.Items.RemoveAt(2);
                    uc.cbContractorIndicatorRu.Items.RemoveAt(2);
                    uc.cbContractorIndicatorBl.Items.RemoveAt(2);
                    uc.cbContractorIndicator2.Items.RemoveAt(2);
                }
                
                // Subscribed before the bindings are set, so property changes pushed by the new
                // bindings reach data_PropertyChanged.
                data.PropertyChanged += uc.data_PropertyChanged;

                // One Binding object is shared by the four combo boxes. All of them follow
                // data.ContractorIndicatorInt, so a choice on one tab shows on every tab.
                Binding b = new Binding("ContractorIndicatorInt")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.cbContractorIndicator.SetBinding(Selector.SelectedIndexProperty, b);
                uc.cbContractorIndicatorRu.SetBinding(Selector.SelectedIndexProperty, b);
                uc.cbContractorIndicatorBl.SetBinding(Selector.SelectedIndexProperty, b);
                uc.cbContractorIndicator2.SetBinding(Selector.SelectedIndexProperty, b);
                
                b = new Binding("OrganizationName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eOrganizationName.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("ShortName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eKrName.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("NameLang")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eLang.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddress.SetBinding(eAddress.DataSourceProperty, b);

                b = new Binding("IdentityCard")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, b);

                // Marks the declarant's own ITN with FillDecl.Declarant and points it back at
                // data. The branch ITN gets the same parent with FillDecl.Branch further down.
                data.ITN.ParentFillType = FillDecl.Declarant;
                data.ITN.ParentObject = data;

                b = new Binding("ITN")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eITN1.SetBinding(eITN.DataSourceProperty, b);

                b = new Binding("ITN")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eITN3.SetBinding(eITN.DataSourceProperty, b);

                // The source is the Address object that data holds at this moment. If data.Address
                // is replaced later, eContacts keeps the old object until the bindings are
                // rebuilt.
                b = new Binding("Contacts")
                {
                    Source = data.Address,
                    Mode = BindingMode.TwoWay
                };
                uc.eContacts.SetBinding(FrameworkElement.DataContextProperty, b);

                // Branch fields bind to data.BranchDescription as it is now. This is why the
                // branch-clearing code clears that object rather than replacing it.
                b = new Binding("OrganizationName")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eNameOb.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddressObosob.SetBinding(eAddress.DataSourceProperty, b);

                data.BranchDescription.ITN.ParentFillType = FillDecl.Branch;
                data.BranchDescription.ITN.ParentObject = data;

                b = new Binding("ITN")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eITN2.SetBinding(eITN.DataSourceProperty, b);
                // Foreign tab: these editors bind to the same Declarant properties as the first
                // tab, so both tabs show the same values.
                b = new Binding("OrganizationName") 
                { 
                    Source = data, 
                    Mode = BindingMode.TwoWay 
                };
                uc.eOrganizationNameIn.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("ShortName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eKrNameIn.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("NameLang")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eLangIn.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddressIn.SetBinding(eAddress.DataSourceProperty, b);
                b = new Binding("ITN")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eITN2Foreign.SetBinding(eITN.DataSourceProperty, b);

                b = new Binding("OrganizationName")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eNameObForeign.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Contacts")
                {
                    Source = data.Address,
                    Mode = BindingMode.TwoWay
                };
                uc.eContactsForeign.SetBinding(FrameworkElement.DataContextProperty, b);

                b = new Binding("Address")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddressObosobForeign.SetBinding(eAddress.DataSourceProperty, b);


                // Only a GTD main object gets the one-way Resolution binding, set on this control
                // through the DeclarationScope attached property.
                if (data.MainObject is GTD)
                {
                    Binding bGtd = new Binding("MainObject.Resolution")
                    {
                        Source = data,
                        Mode = BindingMode.OneWay
                    };

                    BindingOperations.SetBinding(
                        uc,
                        DeclarationScope.ResolutionProperty,
                        bGtd);
                }
                #region Русская
                // Russian tab: the same Declarant and BranchDescription properties again, bound to
                // the Ru editors.
                b = new Binding("OrganizationName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eOrganizationNameRu.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("ShortName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eKrNameRu.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("NameLang")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eLangRu.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddressRu.SetBinding(eAddress.DataSourceProperty, b);

                b = new Binding("IdentityCard")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eIdentityCardRu.SetBinding(eIdentityCard.DataSourceProperty, b);
                b = new Binding("ITN")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eITNRu.SetBinding(eITN.DataSourceProperty, b);
                b = new Binding("OrganizationName")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eNameObRu.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddressObosobRu.SetBinding(eAddress.DataSourceProperty, b);

                b = new Binding("ITN")
                {
                    Source = data.BranchDescription,
                    Mode = BindingMode.TwoWay
                };
                uc.eITNRuOb.SetBinding(eITN.DataSourceProperty, b);
                #endregion
                #region Беларусь
                // Belarus tab: the same properties once more, for the Bl editors.
                b = new Binding("OrganizationName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eOrganizationNameBl.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("ShortName")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eKrNameBl.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("NameLang")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eLangBl.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eAddressBl.SetBinding(eAddress.DataSourceProperty, b);

                b = new Binding("IdentityCard")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eIdentityCardBl.SetBinding(eIdentityCard.DataSourceProperty, b);
                b = new Binding("ITN")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                };
                uc.eITNBl.SetBinding(eITN.DataSourceProperty, b);
                b = new Binding("OrganizationName");
                b.Source = data.BranchDescription;
                b.Mode = BindingMode.TwoWay;
                uc.eNameObBl.SetBinding(BaseEdit.EditValueProperty, b);

                b = new Binding("Address");
                b.Source = data.BranchDescription;
                b.Mode = BindingMode.TwoWay;
                uc.eAddressObosobBl.SetBinding(eAddress.DataSourceProperty, b);

                b = new Binding("ITN");
                b.Source = data.BranchDescription;
                b.Mode = BindingMode.TwoWay;
                uc.eITNBlOb.SetBinding(eITN.DataSourceProperty, b);

                #endregion

                // Runs after every binding is in place. RefreshTabs sets the ITN country from the
                // selected tab, RefreshITN sets NoFindRNN from the tab index, and
                // ApplyIdentityCardOptions sets the identity-card mode.
                uc.RefreshTabs();
                uc.RefreshITN();

                uc.ApplyIdentityCardOptions();

                return;
            }

            // Reached only when the new value is not null and not a Declarant.
            throw new Exception("Declarant.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Length limit for the name fields. A TD main object is checked against the TD507
        /// transition flag; any other main object, or a null DataSource, is checked against the DT2
        /// flag. When the flag is set the limit is 120, otherwise 50; for example, a declaration
        /// outside the DT2 period gets 50.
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
            get
            {
                return (Declarant)this.GetValue(DataSourceProperty);
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Returns true at once when switching type would lose nothing. Otherwise it returns
        /// whether the user answered Yes.
        /// </summary>
        private static bool CanChangeType(Declarant data)
        {
            bool res = true;

            if (HasInternalData(data))
            {
                res = isUserAcceptDelete(data);
            }

            return res;
        }

        /// <summary>
        /// Runs after IsOrganization has already changed, so it looks at the data that fits the old
        /// type. For example, a person with a filled IdentityCard who is switched to organization
        /// returns true, because the passport data would be lost. A switch the other way checks
        /// BranchDescription instead.
        /// </summary>
        private static bool HasInternalData(Declarant data)
        {
            bool res = data.IsOrganization;
            if (res)
            {
                return !data.IdentityCard.IsEmpty();
            }
            else
            {
                return !data.BranchDescription.IsEmpty();
            }
        }

        /// <summary>
        /// The question text depends on the new type: passport data when the declarant is now an
        /// organization, branch data when it is now a person. The dialog is modal, and only Yes
        /// counts as consent.
        /// </summary>
        private static bool isUserAcceptDelete(Declarant data)
        {
            bool res = data.IsOrganization;
            string txt = "";
            if (res) { txt = "Вы действительно хотите удалить паспортные данные?"; }
            else { txt = "Вы действительно хотите удалить данные по филиалам?"; }
            return System.Windows.MessageBox.Show(txt, "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Uses the same rule as HasInternalData: an organization loses its IdentityCard, and a
        /// person loses its BranchDescription. Both are cleared in place, so the editors bound to
        /// those objects stay attached.
        /// </summary>
        private static void DeleteInternalData(Declarant data)
        {
            bool res = data.IsOrganization;
            if (res)
            {
                data.IdentityCard.Clear();
            }
            else
            {
                data.BranchDescription.Clear();
            }
        }

        /// <summary>
        /// Handler for every Declarant this control has bound. isworking blocks re-entry
        /// while this method writes IsOrganization and the radio buttons itself.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A local copy of this that hides the static fThis, so this handler always works on
            // its own instance.
            eDeclarant_ex fThis = this;
            if (e.PropertyName == "IsOrganization")
            {
                if (!isworking)
                {
                    isworking = true;

                    // Consent path. Clears the data that no longer fits, then copies the new
                    // IsOrganization to all four radio pairs while unsubscribed, so the Checked
                    // handlers' writes do not re-enter here.
                    if (CanChangeType(fThis.DataSource))
                    {
                        DeleteInternalData(fThis.DataSource);

                        fThis.DataSource.PropertyChanged -= data_PropertyChanged;

                        fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;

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
                        // If the user declines, IsOrganization, which has just changed on
                        // whichever tab, is switched back, and all four radio pairs are set to
                        // match.
                        fThis.DataSource.PropertyChanged -= data_PropertyChanged;

                        // Flipping it back raises no event in this handler, because it is detached
                        // here and isworking is also set.
                        fThis.DataSource.IsOrganization = !fThis.DataSource.IsOrganization;

                        fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgForeign.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizForeign.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.DataSource.PropertyChanged += data_PropertyChanged;
                    }
                    isworking = false;
                }
            }
            
            // Runs for every property change, not only IsOrganization, so each tab's expanders and
            // identity-card visibility follow any change to the Declarant.
            fThis.Redraw();
            fThis.RedrawRu();
            fThis.RedrawBl();
            if (e.PropertyName == "IsOrganization")
            {
                fThis.ApplyIdentityCardOptions();
            }
        }

        /// <summary>
        /// Handles the Kz and foreign radio pairs. It ignores events before DataSource is set or
        /// before the button is loaded, such as the initial IsChecked writes during binding.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }
            RadioButton rb = sender as RadioButton;
            if (rb == null)
            {
                return;
            }
            if (!rb.IsLoaded)
            {
                return;
            }
            if (rb.Name == "rbOrg")
            {
                // Both the Org and Fiz branches read the Org button of their pair, so the value is
                // the same whichever button of the pair fired. For example, checking rbFiz
                // unchecks rbOrg and writes false.
                DataSource.IsOrganization = rbOrg.IsChecked == true;
            }
            else if (rb.Name == "rbFiz")
            {
                DataSource.IsOrganization = rbOrg.IsChecked == true;
            }

            else if (rb.Name == "rbOrgForeign")
            {
                DataSource.IsOrganization = rbOrgForeign.IsChecked == true;
            }
            else if (rb.Name == "rbFizForeign")
            {
                DataSource.IsOrganization = rbOrgForeign.IsChecked == true;
            }
            // Only the Kz/foreign layout is redrawn here; the other tabs are redrawn when
            // data_PropertyChanged reacts to the IsOrganization write.
            Redraw();
        }

        /// <summary>
        /// Expects Tag to hold a LayerManager and passes it this control's Z-index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Never closes an expander; only btClick_ClearFilialInfo collapses them.
        /// </summary>
        private void Redraw()
        {
            eDeclarant_ex fThis = this;
            // A non-empty branch opens both the Kz and foreign branch expanders.
            if (!fThis.DataSource.BranchDescription.IsEmpty())
            {
                fThis.expander1.IsExpanded = true;
                fThis.expander1Foreign.IsExpanded = true;
            }
            // Visibility follows rbOrg's checked state rather than DataSource.IsOrganization,
            // unlike RedrawRu and RedrawBl.
            if (fThis.rbOrg.IsChecked == true)
            {
                fThis.eIdentityCard.Visibility = Visibility.Collapsed;
            }
            else
            {
                fThis.eIdentityCard.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Russian counterpart of Redraw. It reads IsOrganization directly from the data.
        /// </summary>
        private void RedrawRu()
        {
            eDeclarant_ex fThis = this;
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
        /// Lets the user pick a participant for the Declarant. When Exec reports true, every branch
        /// field listed below is reset to an empty string, so branch details from before the choice
        /// do not stay with the new participant.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVED dictVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(DictionaryID.ParticipantsVED);
            if (dictVED.Exec(this.DataSource, null))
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
            };

        }

        /// <summary>
        /// Looks up the participant record that matches the current Declarant, then loads that
        /// participant's branches, passing 570 and the participant's ID. Without a matching
        /// participant, or when the participant has no branches, it shows a message instead of the
        /// picker.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVED dictVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(DictionaryID.ParticipantsVED);
            sprParticipantsVEDRec ved = dictVED.GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            
            if (ved != null)
            {
                sprFilials spr = (sprFilials)AppData.Dictionarys.GetDictionary(DictionaryID.Filials, 570, ved.ID);
                if (spr.List.Count > 0)
                {
                    // The chosen branch is written into BranchDescription, which the branch
                    // editors are bound to.
                    spr.Exec(DataSource.BranchDescription, null);
                    return;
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
        /// On Enter, refreshes the binding of the sender before focus moves on, then moves focus
        /// from the focused element to the next one in tab order.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (Keyboard.FocusedElement != null))
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Opens the Kato dictionary for the Declarant itself; lBrKato_Click does the same for the
        /// branch.
        /// </summary>
        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            sprKato dictKato = (sprKato)AppData.Dictionarys.GetDictionary(DictionaryID.Kato);
            dictKato.Exec(this.DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            sprKategorii dictKatHoz = (sprKategorii)AppData.Dictionarys.GetDictionary(DictionaryID.Kategorii);
            dictKatHoz.Exec(this.DataSource, null);
        }


        /// <summary>
        /// Same category picker as lKategory_Click, but it writes into BranchDescription.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            sprKategorii dictKatHoz = (sprKategorii)AppData.Dictionarys.GetDictionary(DictionaryID.Kategorii);
            dictKatHoz.Exec(this.DataSource.BranchDescription, null);
        }


        /// <summary>
        /// Looks up the record already matching the Declarant and passes it to Exec as the current
        /// one, so the picker can start from it. Exec may replace objects that the bindings point
        /// at, which is why everything is rebound afterwards.
        /// </summary>
        private void OpenSprav()
        {
            object obj = DataSource;            
            sprParticipantsVED dictVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(DictionaryID.ParticipantsVED);
            sprParticipantsVEDRec ved = dictVED.GetDictionaryRecord(obj) as sprParticipantsVEDRec;
            dictVED.Exec(this.DataSource, ved);
            //Нужно обновить все бандинги после срабатывания окна...
            UpdateBundings();
        }

        /// <summary>
        /// Runs DataSourceChanged again for the same object so everything is rebound. The
        /// PropertyChanged handler is left detached, as the caller attaches it again.
        /// </summary>
        private void UpdateBundings()
        {
            Declarant temp = DataSource;
            DataSourceChanged(this, new DependencyPropertyChangedEventArgs(DataSourceProperty, temp, temp));
            temp.PropertyChanged -= data_PropertyChanged;
        }

        /// <summary>
        /// Keeps the subscription count at one. 787 removes the handler, and OpenSprav then
        /// rebinds, which adds it at 152 and removes it again at 782. 789 adds it back, so data
        /// changes made by the picker do not trigger data_PropertyChanged's type-switch dialog.
        /// </summary>
        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            DataSource.PropertyChanged -= data_PropertyChanged;
            OpenSprav();
            DataSource.PropertyChanged += data_PropertyChanged;
        }


        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            sprKato dictKato = (sprKato)AppData.Dictionarys.GetDictionary(DictionaryID.Kato);
            dictKato.Exec(this.DataSource.BranchDescription, null);
        }

        /// <summary>
        /// Applied again once the control is loaded, since DataSource may have been set before the
        /// child editors were ready.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyIdentityCardOptions();
        }

        /// <summary>
        /// Works out one mode for all three identity-card editors. For example, a person
        /// (IsOrganization false) whose parent GTD has Resolution 2 gets true. An organization, a
        /// missing GTD or any other Resolution gets false.
        /// </summary>
        private void ApplyIdentityCardOptions()
        {
            if (DataSource == null)
            {
                return;
            }

            var gtd = DataSource.GetParentObject<GTD>();
            var isInfoAboutPerson = gtd != null && gtd.Resolution == 2;
            var useEecDoc = !DataSource.IsOrganization && isInfoAboutPerson;

            ApplyIdentityCardOptions(eIdentityCard, useEecDoc);
            ApplyIdentityCardOptions(eIdentityCardRu, useEecDoc);
            ApplyIdentityCardOptions(eIdentityCardBl, useEecDoc);
        }

        /// <summary>
        /// Always turns off IsSprView and sets the given mode; null editors are skipped.
        /// </summary>
        private static void ApplyIdentityCardOptions(eIdentityCard control, bool useEecDoc)
        {
            if (control == null)
            {
                return;
            }

            control.IsSprView = false;
            control.UseEECIdentityDoc = useEecDoc;
        }

        /// <summary>
        /// Opens the language dictionary with no target object, only to browse it. linkLang_Click
        /// passes the Declarant instead.
        /// </summary>
        private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictionaryID.Language).Exec(null, null);
        }

        /// <summary>
        /// Lets through only single-digit input. For example, "7" passes and "a" is blocked. Any
        /// text longer than one character is also blocked, because it is compared to the array
        /// entries as a whole.
        /// </summary>
        private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_ptnmatch.Contains(e.Text))
                e.Handled = true;
        }

        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(DictionaryID.Language).Exec(this.DataSource, null);
        }


        /// <summary>
        /// Saves the Declarant to the foreign-persons dictionary. An existing record with the exact
        /// same Name is reused: the new record takes over its ID and Lang and replaces it in the
        /// list. Otherwise the record is appended to both OriginalList and List. A blank
        /// organization name stops the save.
        /// </summary>
        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(DataSource.OrganizationName))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Не заполненно поле организация", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            sprForeignPersonsRec editRec = new sprForeignPersonsRec();
            editRec.Assign(DataSource);

            int intFind = -1;

            // Only the first match by name counts. The comparison is case-sensitive, so "Abc" and
            // "ABC" are different persons.
            for (int i = 0; i < fSprForeignPersons.List.Count; i++)
            {
                sprForeignPersonsRec tmprec = (sprForeignPersonsRec)fSprForeignPersons.List[i];
                if (tmprec.Name == editRec.Name)
                {
                    editRec.ID = tmprec.ID;
                    editRec.Lang = tmprec.Lang;
                    intFind = i;
                    break;
                }
            }

            editRec.Save();

            if (intFind > -1)
            {
                fSprForeignPersons.List[intFind] = editRec;
            }
            else
            {
                fSprForeignPersons.OriginalList.Add(editRec);
                fSprForeignPersons.List.Add(editRec);
            }
            // Focus moves to the saved record, so bCheckOut_Click would load it straight back.
            view.FocusedRow = editRec;
        }

        /// <summary>
        /// Copies the focused foreign person into the Declarant. With no focused row it does
        /// nothing.
        /// </summary>
        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            sprForeignPersonsRec rec = grid.GetFocusedRow() as sprForeignPersonsRec;

            if (rec != null)
            {
                DataSource.Assign(rec);
            }
        }

        /// <summary>
        /// Incremental search. It focuses the first person whose name contains the typed text, with
        /// both sides upper-cased. For example, typing "ltd" focuses the first name containing
        /// "LTD". Empty text leaves the focus unchanged.
        /// </summary>
        private void eOrganizationNameIn_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(eOrganizationNameIn.Text))
            {
                for (int i = 0; i < fSprForeignPersons.List.Count; i++)
                {
                    if (((sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationNameIn.Text.ToUpper()))
                    {
                        view.FocusedRow = fSprForeignPersons.List[i];
                        break;
                    }
                }
            }
        }

        private void eOrganizationNameIn_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Utils.RefreshBinding(sender);
                ((System.Windows.UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void eOrganizationNameIn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void eOrganizationNameIn_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Double-clicks only count when they land on a cell editor or a text block, so a click on
        /// headers or empty grid space does not open the dictionary.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((e.OriginalSource is DevExpress.Xpf.Grid.CellEditor) || (e.OriginalSource is TextBlock))
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
        }

        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource, null);
        }

        /// <summary>
        /// Stores the tab index in the Declarant, which DataSourceChanged reads back as the
        /// selected tab the next time the Declarant is bound.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            if (DataSource != null)
            {
                DataSource.Tab = TabControl.SelectedIndex;
                RefreshTabs();
            }
            RefreshITN();
        }

        /// <summary>
        /// Does nothing in TD mode. Otherwise both ITNs get the Russian program while TabRu is
        /// selected, and the Kazakhstan program for any other tab, including TabIn.
        /// </summary>
        private void RefreshTabs()
        {
            if (IsTD) { return; }
            if (TabControl.SelectedItem == TabRu)
            {
                DataSource.ITN.CountryProgram = CountryProgram.Russian;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.Russian;
            }
            else
            {
                DataSource.ITN.CountryProgram = CountryProgram.Kazakhstan;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.Kazakhstan;
            }
        }

        /// <summary>
        /// NoFindRNN is false only for the first tab. For example, with tabs [TabKz, TabIn], TabKz
        /// gives false and TabIn gives true.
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
        /// Russian pair. A null sender is not rejected here; only an unloaded button stops the
        /// write.
        /// </summary>
        private void rbOrgRu_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (!rb.IsLoaded)
                {
                    return;
                }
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
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (!rb.IsLoaded)
                {
                    return;
                }
            }
            // Like the Org handler, this reads rbOrgRu, so both buttons write the same value.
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

        /// <summary>
        /// The Russian branch link is handled by eITNRuOb's own dictionary opener.
        /// </summary>
        private void linkNameObRu_Click(object sender, RoutedEventArgs e)
        {
            eITNRuOb.OpenRuSpr();
        }

        

        /// <summary>
        /// Creates a Kazakhstan participant record, and a branch record when the branch has a name,
        /// from the Declarant. It runs in order: required fields, duplicate number, unique name,
        /// build and save, then the picker. Each failed check shows a warning and stops before
        /// anything is added.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // IsBiNinsteadOfRnn decides which number is required. Shorter than 12 characters is
            // rejected: 11 fails, while 12 or more passes.
            if (!DataSource.ITN.IsBiNinsteadOfRnn)
            {
                if (DataSource.ITN.RNN == null || DataSource.ITN.RNN.Trim() == "")
                {
                    MessageBox.Show("РНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (DataSource.ITN.RNN.Length < 12)
                {
                    MessageBox.Show("РНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            else
            { 
                if (DataSource.ITN.BIN == null || DataSource.ITN.BIN.Trim() == "")
                {
                    MessageBox.Show("БИН\\ИИН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (DataSource.ITN.BIN.Length < 12)
                {
                    MessageBox.Show("БИН\\ИИН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            sprParticipantsVED dictVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(DictionaryID.ParticipantsVED);

            ///////////////Проверка на существование такого РНН............
            if (!string.IsNullOrEmpty(DataSource.ITN.RNN))
            {
                foreach (sprParticipantsVEDRec cur in dictVED.List)
                {
                    if ((cur.ITN.RNN != null) && (cur.ITN.RNN == DataSource.ITN.RNN))
                    {
                        MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой РНН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            else
            {
                foreach (sprParticipantsVEDRec cur in dictVED.List)
                {
                    if ((cur.ITN.BIN != null) && (cur.ITN.BIN == DataSource.ITN.BIN))
                    {
                        MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            ////////////проверка на уникальность имени
            foreach (sprParticipantsVEDRec cur in dictVED.List)
            {
                if (cur.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            sprParticipantsVEDRec rec = new sprParticipantsVEDRec();
            // This 570 is overwritten below by the language lookup.
            rec.NameLang = 570;
            rec.Name = DataSource.OrganizationName;
            rec.KrName = DataSource.ShortName;
            rec.IdentityCard.Assign(DataSource.IdentityCard);

            //Заполняем новые поля документов физ лиц нерезидентов            
            GTD parentGtd = DataSource.GetParentObject<GTD>();
            bool isInfoAboutPerson = parentGtd != null && parentGtd.Resolution == 2;
            // With Resolution 2 on the parent GTD, the card's type and name move to the EEC fields
            // and are blanked on the copied card.
            if (isInfoAboutPerson && DataSource.IdentityCard != null)
            {
                rec.IdentityCardTypeEEC = DataSource.IdentityCard.IdentityCardType;
                rec.IdentityCardNameEEC = DataSource.IdentityCard.IdentityCardName;

                rec.IdentityCard.IdentityCardType = string.Empty;
                rec.IdentityCard.IdentityCardName = string.Empty;
            }

            rec.BIN = DataSource.BIN;
            rec.OKPO = DataSource.OKPO;
            // Looks up NameLang by its ISO6391 code; no match stores 0.
            object csp = AppData.Dictionarys.GetDictionary(DictionaryID.Language).Find("ISO6391", DataSource.NameLang);
            if (csp == null)
            { rec.NameLang = 0; }
            else
            {
                rec.NameLang = ((sprLanguageRec)csp).ID;
            }
            rec.Address.Assign(DataSource.Address);
            rec.ITN.Assign(DataSource.ITN);
            rec.IsFiz = !DataSource.IsOrganization;
            rec.IsRussian = false;
            dictVED.OriginalList.Add(rec);
            dictVED.List.Add(rec);
            // The program is set after Assign, because Assign copies the Declarant's ITN,
            // including whichever program the current tab gave it.
            rec.ITN.CountryProgram = CountryProgram.Kazakhstan;
            rec.Save();

            if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
            {
                sprFilials dictFil = (sprFilials)AppData.Dictionarys.GetDictionary(DictionaryID.Filials);
                sprFilialRec recFil = new sprFilialRec();
                recFil.Lang = dictVED.Language;
                // Reads rec.ID only after rec.Save has run, so the branch record has to be built
                // after the participant is saved.
                recFil.OrgID = rec.ID;
                recFil.Name = this.DataSource.BranchDescription.OrganizationName;
                recFil.Addr.Assign(this.DataSource.BranchDescription.Address);
                recFil.KPP = DataSource.BranchDescription.KPP;
                recFil.ITN.Assign(DataSource.BranchDescription.ITN);
                recFil.BIN = DataSource.BranchDescription.BIN;
                recFil.NameLang = DataSource.BranchDescription.NameLang;
                recFil.ITN.CountryProgram = CountryProgram.Kazakhstan;
                // The branch goes into all three of the Filials dictionary's lists.
                dictFil.FullList.Add(recFil);
                dictFil.OriginalList.Add(recFil);
                dictFil.List.Add(recFil);
                recFil.Save();
            }
            // Opens the participant picker with the new record as the current one.
            dictVED.Exec(this.DataSource, rec);
        }

        /// <summary>
        /// Russian counterpart of bAddVedKz_Click. A RuIIN of exactly 10 or 12 characters is
        /// accepted; 11, for example, fails. It checks that the RuIIN and the name are unique, then
        /// saves the participant record and, when the branch has a name, a branch record.
        /// </summary>
        private void bAddVedRu_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (DataSource.ITN.RuIIN == null || DataSource.ITN.RuIIN.Trim() == "")
            {
                MessageBox.Show("ИНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (DataSource.ITN.RuIIN.Length != 10 && DataSource.ITN.RuIIN.Length != 12)
            {
                MessageBox.Show("ИНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            sprParticipantsVED dictVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(DictionaryID.ParticipantsVED);
            foreach (sprParticipantsVEDRec cur in dictVED.List)
            {
                if (cur.ITN.RuIIN == DataSource.ITN.RuIIN)
                {
                    MessageBox.Show("ИНН не уникальный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            ////////////проверка на уникальность имени
            foreach (sprParticipantsVEDRec cur in dictVED.List)
            {
                if (cur.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // BeginRussian and EndRussian bracket all work on the dictionary; the finally block
            // runs EndRussian even if a Save or Exec throws.
            dictVED.BeginRussian();
            try
            {
                sprParticipantsVEDRec rec = new sprParticipantsVEDRec();
                rec.NameLang = 570;
                rec.Name = DataSource.OrganizationName;
                rec.KrName = DataSource.ShortName;
                rec.IdentityCard.Assign(DataSource.IdentityCard);
                rec.OKPO = DataSource.OKPO;
                object csp = AppData.Dictionarys.GetDictionary(DictionaryID.Language).Find("ISO6391", DataSource.NameLang);
                if (csp == null)
                { rec.NameLang = 0; }
                else
                {
                    rec.NameLang = ((sprLanguageRec)csp).ID;
                }
                rec.Address.Assign(DataSource.Address);
                rec.ITN.Assign(DataSource.ITN);
                rec.IsFiz = !DataSource.IsOrganization;
                rec.IsRussian = true;
                // Unlike the Kz path, the record is added to List only.
                dictVED.List.Add(rec);
                rec.ITN.CountryProgram = CountryProgram.Russian;
                rec.Save();

                if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
                {
                    sprFilials dictFil = (sprFilials)AppData.Dictionarys.GetDictionary(DictionaryID.Filials);
                    sprFilialRec recFil = new sprFilialRec();
                    recFil.Lang = dictVED.Language;
                    recFil.OrgID = rec.ID;
                    recFil.Name = this.DataSource.BranchDescription.OrganizationName;
                    recFil.Addr.Assign(this.DataSource.BranchDescription.Address);
                    recFil.KPP = DataSource.BranchDescription.KPP;
                    recFil.ITN.Assign(DataSource.BranchDescription.ITN);
                    recFil.NameLang = DataSource.BranchDescription.NameLang;
                    recFil.ITN.CountryProgram = CountryProgram.Russian;
                    dictFil.FullList.Add(recFil);
                    dictFil.OriginalList.Add(recFil);
                    dictFil.List.Add(recFil);
                    recFil.Save();
                }

                dictVED.Exec(this.DataSource, rec);
            }
            finally
            {
                dictVED.EndRussian();
            }
        }

        private void bAddVedBl_Click(object sender, RoutedEventArgs e)
        {

        }

        private void linkNameObBl_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Belarus pair; it follows the same pattern as the Russian handlers.
        /// </summary>
        private void rbOrgBl_Checked(object sender, RoutedEventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (!rb.IsLoaded)
                {
                    return;
                }
            }
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Belarus counterpart of RedrawRu.
        /// </summary>
        private void RedrawBl()
        {
            eDeclarant_ex fThis = this;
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
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (!rb.IsLoaded)
                {
                    return;
                }
            }
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Clears the branch in place, so the bound editors show the empty values, and collapses
        /// the Kz and foreign expanders. Redraw opens them again only while BranchDescription is
        /// not empty.
        /// </summary>
        private void btClick_ClearFilialInfo(object sender, RoutedEventArgs e)
        {
            this.DataSource.BranchDescription.Clear();

            this.expander1.IsExpanded = false;
            this.expander1Foreign.IsExpanded = false;

            this.Redraw();
        }

        /// <summary>
        /// Forwards the click to the ITN editor's own RNN link.
        /// </summary>
        private void Hyperlink_OnClick_openSprVED(object sender, RoutedEventArgs e)
        {
            eITN1.linkRNN.DoClick();
        }

        /// <summary>
        /// Forwards the click to linkNameOb, which opens the branch dictionary through
        /// linkNameOb_Click.
        /// </summary>
        private void Hyperlink_OnClick_openSprBranch(object sender, RoutedEventArgs e)
        {
            linkNameOb.DoClick();
        }
    }
}
