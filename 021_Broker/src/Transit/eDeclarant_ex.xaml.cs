/*
 * Provides the WPF editor for a Declarant, with per-country tab variants for the KZ, RU and BL
 * country programs, a branch section, and a grid of saved foreign persons. Assigning DataSource
 * runs DataSourceChanged, which rebuilds the tab set, sets length limits and radio buttons, and
 * binds every editor two-way to the Declarant, its Address and its BranchDescription. After that,
 * data_PropertyChanged keeps the view in step: it confirms or reverts organization/person
 * switches, redraws, and rebinds contacts when Address is replaced. Directory buttons call
 * AppData.Dictionarys entries that write into the Declarant or its branch. Several handlers detach
 * and reattach data_PropertyChanged so that bulk writes bypass the prompts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Broker.CommonControls;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using BrokerDataClasses;
using System.Linq;
using Utils = Sector.Core.Utils;
using BrokerDataClasses.Spr;

namespace Broker.Transit
{
    public partial class eDeclarant_ex
    {
        /// <summary>
        /// Runs only the layout setup. Data binding waits until DataSource is assigned.
        /// </summary>
        public eDeclarant_ex()
        {
            this.InitializeComponent();

            // The RNN part of eITN1 is hidden for the lifetime of the control.
            eITN1.eRNN.Visibility = Visibility.Collapsed;

            // The index field of the main address is never editable in this control.
            eAddress.eIndex.IsEnabled = false;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Skipped in the designer, so fSprForeignPersons stays null there and every
                // handler that uses it needs a running application. The dictionary is cast
                // directly, so a different type here throws at construction.
                fSprForeignPersons = (sprForeignPersons)AppData.Dictionarys.GetDictionary(19);
                grid.ItemsSource = fSprForeignPersons.List;
                if (fSprForeignPersons.List.Count > 0)
                {
                    // The first saved person is focused only when the list has rows. An empty list
                    // leaves the grid without a focused row.
                    view.FocusedRow = fSprForeignPersons.List[0];
                }
                eITN3.RnnAsLink = false;
            }
            // eITN3 gets this setting only at runtime, while eITN2 gets it in every case,
            // including design mode.
            eITN2.RnnAsLink = false;
        }

        ///  Свойство указывает является ли данное Объявлении на транзит таможенной декларации = и п.1 ст. 371 Кодекса Республики Казахстан о таможенном деле в Республике Казахстан от 30 июня 2003 года № 461 Кодекса Республики Казахстан
        public bool IsTD { get; set; }

        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its callback and no
        /// default value, so the callback first runs on the first non-null assignment.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static eDeclarant_ex()
        {
            PropertyMetadata x = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            // Because the callback is attached to the metadata, both the DataSource setter and any
            // binding on DataSourceProperty trigger the whole rebuild.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Declarant), typeof(eDeclarant_ex), x);
        }
        static eDeclarant_ex fThis;
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // fThis is static and holds the last control to get a DataSource.
            fThis = (eDeclarant_ex)sender;
            // SelectionChanged is detached while the tabs are rebuilt. Inside the callback
            // DataSource already returns the new Declarant, so Clear and the SelectedItem changes
            // would otherwise write their index into data.Tab before the stored value is applied
            // further down.
            fThis.TabControl.SelectionChanged -= fThis.TabControl_SelectionChanged;

            // Outside IsTD the tab set is rebuilt from scratch. KZ gives [TabKz, TabIn] and RU
            // gives [TabRu, TabIn], with the first tab selected. Any other country program leaves
            // the TabControl empty.
            if (!fThis.IsTD)
            {
                fThis.TabControl.Items.Clear();

                if (AppData.CountryProgram == CountryProgram.KZ)
                {
                    // TabIn is added first and the country tab is inserted at index 0, which keeps
                    // the country tab ahead of TabIn.
                    fThis.TabControl.Items.Add(fThis.TabIn);
                    fThis.TabControl.Items.Insert(0, fThis.TabKz);
                    fThis.TabControl.SelectedItem = fThis.TabKz;
                }
                else if (AppData.CountryProgram == CountryProgram.RU)
                {
                    fThis.TabControl.Items.Add(fThis.TabIn);
                    fThis.TabControl.Items.Insert(0, fThis.TabRu);
                    fThis.TabControl.SelectedItem = fThis.TabRu;
                    // In the RU layout eITN3 is hidden and eAddressIn is moved to a fixed margin
                    // to take its place.
                    fThis.eITN3.Visibility = Visibility.Hidden;
                    fThis.eAddressIn.Margin = new Thickness(10, 211, 0, 0);
                }
            }
            else
            {
                // In IsTD mode the tab items are left as they are, and each ITN editor is given
                // the view of the country its tab represents.
                fThis.eITN1.SetView(CountryProgram.KZ);
                fThis.eITN2.SetView(CountryProgram.KZ);
                fThis.eITNRu.SetView(CountryProgram.RU);
                fThis.eITNRuOb.SetView(CountryProgram.RU);
                fThis.eITNBl.SetView(CountryProgram.BL);
                fThis.eITNBlOb.SetView(CountryProgram.BL);
            }

            // Reattached before the stored Tab index is applied, so that assignment runs the
            // handler and its refresh logic.
            fThis.TabControl.SelectionChanged += fThis.TabControl_SelectionChanged;

            // The null check comes after the tab work, so clearing DataSource still rebuilds the
            // tabs before it throws.
            if (e.NewValue == null)
            {
                throw new Exception("eDeclarant.DataSource не может быть null.");
            }
            // Reached only with a non-null value. Any other type is rejected by the exception at
            // the end.
            if (e.NewValue is Declarant)
            {
                eDeclarant_ex instanceOfLayoutClass = (eDeclarant_ex)sender;
                Declarant data = (Declarant)e.NewValue;
                if (e.OldValue is Declarant)
                {
                    ((Declarant)e.OldValue).PropertyChanged -= instanceOfLayoutClass.data_PropertyChanged;
                }
                // MaxCapacity is 50 or 120 depending on the document type and the transition
                // flags. The same limit goes on all six short-name and branch-name editors.
                instanceOfLayoutClass.eKrName.MaxLength = instanceOfLayoutClass.MaxCapacity;
                instanceOfLayoutClass.eKrNameRu.MaxLength = instanceOfLayoutClass.MaxCapacity;
                instanceOfLayoutClass.eNameOb.MaxLength = instanceOfLayoutClass.MaxCapacity;
                instanceOfLayoutClass.eNameObRu.MaxLength = instanceOfLayoutClass.MaxCapacity;
                instanceOfLayoutClass.eKrNameBl.MaxLength = instanceOfLayoutClass.MaxCapacity;
                instanceOfLayoutClass.eNameObBl.MaxLength = instanceOfLayoutClass.MaxCapacity;

                //РК
                instanceOfLayoutClass.rbOrg.IsChecked = data.IsOrganization;
                // All three radio pairs are set from IsOrganization before PropertyChanged is
                // subscribed below. Any IsOrganization writes made by their Checked handlers
                // therefore do not reach data_PropertyChanged for this Declarant.
                instanceOfLayoutClass.rbFiz.IsChecked = !data.IsOrganization;
                //РУ
                instanceOfLayoutClass.rbOrgRu.IsChecked = data.IsOrganization;
                instanceOfLayoutClass.rbFizRu.IsChecked = !data.IsOrganization;
                //бел
                instanceOfLayoutClass.rbOrgBl.IsChecked = data.IsOrganization;
                instanceOfLayoutClass.rbFizBl.IsChecked = !data.IsOrganization;
                //end
                instanceOfLayoutClass.TabControl.SelectedIndex = data.Tab;
                // The stored Tab index has just been applied with SelectionChanged attached, which
                // writes it back and runs RefreshTabs/RefreshITN. The three redraws then sync
                // identity-card visibility and branch expanders for every tab.
                instanceOfLayoutClass.Redraw();
                instanceOfLayoutClass.RedrawRu();
                instanceOfLayoutClass.RedrawBl();
                
                // Subscribed only after all controls hold the new values, so the setup above never
                // triggers the organization/person prompt.
                data.PropertyChanged += instanceOfLayoutClass.data_PropertyChanged;
                
                // Outside the DT2 transition period the third indicator value ("2") is removed
                // from every combo. RemoveAt(2) runs only while the combos still hold that third
                // item, so later assignments leave the remaining items in place.
                if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2 && instanceOfLayoutClass.cbContractorIndicator.Items.Count > 2)
                {
                    instanceOfLayoutClass.cbContractorIndicator.Items.RemoveAt(2);
                    instanceOfLayoutClass.cbContractorIndicatorRu.Items.RemoveAt(2);
                    instanceOfLayoutClass.cbContractorIndicatorBl.Items.RemoveAt(2);
                    instanceOfLayoutClass.cbContractorIndicator2.Items.RemoveAt(2);
                }
                
                // The same Binding instance is shared by all four combos. Each one's SelectedIndex
                // reads and writes ContractorIndicatorInt, so the item index is the stored value:
                // index 1 writes 1.
                Binding myBinding = new Binding("ContractorIndicatorInt") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.cbContractorIndicator.SetBinding(Selector.SelectedIndexProperty, myBinding);
                
                instanceOfLayoutClass.cbContractorIndicatorRu.SetBinding(Selector.SelectedIndexProperty, myBinding);
                
                instanceOfLayoutClass.cbContractorIndicatorBl.SetBinding(Selector.SelectedIndexProperty, myBinding);
                
                instanceOfLayoutClass.cbContractorIndicator2.SetBinding(Selector.SelectedIndexProperty, myBinding);


                myBinding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eOrganizationName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eKrName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddress.SetBinding(eAddress.DataSourceProperty, myBinding);
                myBinding = new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, myBinding);

                // The ITN is told its parent and fill type before the editors bind to it. eITN1
                // and eITN3 share this one ITN object.
                data.ITN.ParentFillType = FillDecl.OfferSender;
                data.ITN.ParentObject = data;
                myBinding = new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITN1.SetBinding(eITN.DataSourceProperty, myBinding);

                myBinding = new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITN3.SetBinding(eITN.DataSourceProperty, myBinding);

                // Contacts are bound through data.Address, so replacing Address leaves this
                // binding on the old instance; data_PropertyChanged recreates the binding for that
                // case.
                instanceOfLayoutClass.eContacts.SetBinding(DataContextProperty, new Binding("Contacts") { Source = data.Address, Mode = BindingMode.TwoWay });

                // Branch bindings take as Source the BranchDescription instance held at this
                // moment, not a path through data.
                myBinding = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eNameOb.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddressObosob.SetBinding(eAddress.DataSourceProperty, myBinding);


                // The branch ITN's ParentObject is the Declarant itself, not BranchDescription;
                // only the fill type marks it as the branch.
                data.BranchDescription.ITN.ParentFillType = FillDecl.OfferFillialSender;
                data.BranchDescription.ITN.ParentObject = data;
                myBinding = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITN2.SetBinding(eITN.DataSourceProperty, myBinding);

                // The foreign tab edits the same OrganizationName and Address as the KZ tab, so a
                // change on one tab shows on the other.
                myBinding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eOrganizationNameIn.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eLangIn.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddressIn.SetBinding(eAddress.DataSourceProperty, myBinding);
                //Ru
                myBinding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                // The RU tab repeats the KZ bindings against the same Declarant, adding NameLang,
                // and its branch editors bind to the same BranchDescription.
                instanceOfLayoutClass.eOrganizationNameRu.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eKrNameRu.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eLangRu.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);

                myBinding = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddressRu.SetBinding(eAddress.DataSourceProperty, myBinding);
                myBinding = new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eIdentityCardRu.SetBinding(eIdentityCard.DataSourceProperty, myBinding);
                myBinding = new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITNRu.SetBinding(eITN.DataSourceProperty, myBinding);

                myBinding = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eNameObRu.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddressObosobRu.SetBinding(eAddress.DataSourceProperty, myBinding);
                myBinding = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITNRuOb.SetBinding(eITN.DataSourceProperty, myBinding);
                //end

                //бел
                myBinding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                // The BL tab mirrors the RU set of bindings, again on the same objects.
                instanceOfLayoutClass.eOrganizationNameBl.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eKrNameBl.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eLangBl.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);

                myBinding = new Binding("Address") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddressBl.SetBinding(eAddress.DataSourceProperty, myBinding);
                myBinding = new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eIdentityCardBl.SetBinding(eIdentityCard.DataSourceProperty, myBinding);
                myBinding = new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITNBl.SetBinding(eITN.DataSourceProperty, myBinding);

                myBinding = new Binding("OrganizationName") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eNameObBl.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, myBinding);
                myBinding = new Binding("Address") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eAddressObosobBl.SetBinding(eAddress.DataSourceProperty, myBinding);
                myBinding = new Binding("ITN") { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                instanceOfLayoutClass.eITNBlOb.SetBinding(eITN.DataSourceProperty, myBinding);

                // RefreshTabs does nothing in IsTD mode. Otherwise it sets both ITNs' country from
                // the selected tab, and RefreshITN allows database search only on tab 0.
                instanceOfLayoutClass.RefreshTabs();
                instanceOfLayoutClass.RefreshITN();
            }
            else
            {
                // A non-null value of any type other than Declarant ends here, after the tab
                // rebuild has already run.
                throw new Exception(string.Format("Declarant.DataSource не поддерживает тип объекта \"{0}\"", e.NewValue.GetType().FullName));
            }
        }
        /// <summary>
        /// Returns 50 or 120. A TD main object checks the TD507 flag, and anything else, including
        /// a null DataSource, checks the DT2 flag. For example, a TD with the TD507 flag off gives
        /// 50.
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
        /// <summary>
        /// The setter goes through SetValue, so assigning the same instance again does not rerun
        /// DataSourceChanged. UpdateBundings calls the callback directly for that reason.
        /// </summary>
        public Declarant DataSource
        {
            get { return (Declarant)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// A switch is allowed without asking when the part being dropped is empty. Otherwise the
        /// answer to the Yes/No prompt decides.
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
        /// Called after IsOrganization has already changed, so it checks the part that belongs to
        /// the type being left. For an organization that is the IdentityCard; for a person it is
        /// the BranchDescription.
        /// </summary>
        private static bool HasInternalData(Declarant data)
        {
            bool result = true;
            bool isOrganization = data.IsOrganization;
            if (isOrganization)
            {
                result = !data.IdentityCard.IsEmpty();
            }
            else
            {
                result = !data.BranchDescription.IsEmpty();
            }
            return result;
        }
        /// <summary>
        /// The prompt text is chosen by the same IsOrganization test as HasInternalData, so it
        /// names the part that DeleteInternalData will clear. Only a Yes answer returns true.
        /// </summary>
        private static bool isUserAcceptDelete(Declarant data)
        {
            bool result = false;
            bool isOrganization = data.IsOrganization;
            string text = "";
            if (isOrganization)
            {
                text = "Вы действительно хотите удалить паспортные данные?";
            }
            else
            {
                text = "Вы действительно хотите удалить данные по филиалам?";
            }
            result = (MessageBox.Show(text, "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes);
            return result;
        }
        /// <summary>
        /// Clears the same part that HasInternalData checked, using the new IsOrganization value.
        /// </summary>
        private static void DeleteInternalData(Declarant data)
        {
            bool isOrganization = data.IsOrganization;
            if (isOrganization)
            {
                data.IdentityCard.Clear();
            }
            else
            {
                data.BranchDescription.Clear();
            }
        }
        /// <summary>
        /// Static, so one flag is shared by every instance of the control. While it is set, a
        /// nested IsOrganization notification skips the confirm-or-revert branch.
        /// </summary>
        static bool isworking;
        /// <summary>
        /// Set only outside design mode. It backs the saved-persons grid and the check-in/check-out
        /// buttons.
        /// </summary>
        private sprForeignPersons fSprForeignPersons;

        /// <summary>
        /// Every notification from DataSource arrives here. IsOrganization changes are confirmed or
        /// reverted first, then all three tabs redraw for any property name.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            eDeclarant_ex fThis = this;
            if (e.PropertyName == "IsOrganization")
            {
                if (!isworking)
                {
                    isworking = true;
                    // Example: a person with passport data is switched to organization.
                    // HasInternalData sees a non-empty IdentityCard and asks. Yes clears the card
                    // and keeps the switch; No flips IsOrganization back to false.
                    if (CanChangeType(fThis.DataSource))
                    {
                        DeleteInternalData(fThis.DataSource);
                        // The handler is detached while the radios are synced, because their
                        // Checked handlers write IsOrganization again.
                        fThis.DataSource.PropertyChanged -= data_PropertyChanged;
                        fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;
                        fThis.DataSource.PropertyChanged += data_PropertyChanged;
                    }
                    else
                    {
                        fThis.DataSource.PropertyChanged -= data_PropertyChanged;
                        // Reverts the switch with the handler detached, so the revert is not
                        // treated as another user change.
                        fThis.DataSource.IsOrganization = !fThis.DataSource.IsOrganization;
                        fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;

                        fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                        fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;
                        fThis.DataSource.PropertyChanged += data_PropertyChanged;
                    }
                    // Cleared only after the branch completes. An exception from the prompt or
                    // from Clear would leave the flag set for every instance.
                    isworking = false;
                }
            }
            fThis.Redraw();
            fThis.RedrawRu();
            fThis.RedrawBl();

            // When Address is replaced, the Contacts binding is recreated, because it was created
            // with the old Address object as its Source.
            if (e.PropertyName == "Address")
            {
                fThis.eContacts.SetBinding(DataContextProperty, new Binding("Contacts") { Source = fThis.DataSource.Address, Mode = BindingMode.TwoWay });
            }
        }
        /// <summary>
        /// Writes true only when rbOrg is checked; false or null IsChecked both write false. The
        /// resulting PropertyChanged goes through data_PropertyChanged.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrg.IsChecked == true;
            Redraw();
        }

        /// <summary>
        /// The Tag is expected to hold the LayerManager. The control's own Z-index tells it which
        /// layer to return from.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// This tab reads rbOrg rather than IsOrganization, unlike RedrawRu and RedrawBl. The
        /// expander is only ever opened here, never closed, whenever branch data exists.
        /// </summary>
        private void Redraw()
        {
            eDeclarant_ex fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
            {
                fThis.expander1.IsExpanded = true;
            }
            if (fThis.rbOrg.IsChecked == true)
            {
                fThis.eIdentityCard.Visibility = Visibility.Collapsed;
            }
            else
            {
                fThis.eIdentityCard.Visibility = Visibility.Visible;
            }
        }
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

        /// <summary>
        /// Expanding or collapsing reruns Redraw. If branch data exists, the expander is reopened.
        /// </summary>
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Only when the directory's Exec returns true are the listed branch fields reset to empty
        /// strings. Other branch fields, such as NameLang, are left as they are.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.GetDictionary(Sprav.BranchActivity).Exec(DataSource, null))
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
        /// Looks up the directory record that matches DataSource, then loads the branches for that
        /// record's ID with the Russian language key. The branch picker opens only if at least one
        /// branch is found.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec obj = AppData.Dictionarys.GetDictionary(Sprav.BranchActivity).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            if (obj != null)
            {
                sprFilials filials = (sprFilials)AppData.Dictionarys.GetDictionary(Sprav.Filials, Sprav.LangRu, new object[] { obj.ID });
                if (filials.List.Count > 0)
                {
                    filials.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK,MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// On Enter, refreshes the binding of the sender and then moves focus from the element that
        /// currently has keyboard focus, which need not be the sender.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        /// <summary>
        /// These directory links fill either the Declarant itself or its BranchDescription,
        /// depending on the object passed to Exec.
        /// </summary>
        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(Sprav.Kato).Exec(DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(Sprav.STU).Exec(DataSource, null);
        }

        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(Sprav.STU).Exec(DataSource.BranchDescription, null);
        }

        /// <summary>
        /// The current matching record is passed to Exec so the directory opens on it. The rebind
        /// afterwards shows every field the directory wrote.
        /// </summary>
        private void OpenSprav()
        {
            object obj = this.DataSource;
            sprParticipantsVEDRec ved = AppData.Dictionarys.GetDictionary(Sprav.BranchActivity).GetDictionaryRecord(obj) as sprParticipantsVEDRec;
            AppData.Dictionarys.GetDictionary(Sprav.BranchActivity).Exec(DataSource, ved);
            UpdateBundings();
        }
        /// <summary>
        /// Re-running DataSourceChanged for the current DataSource makes every binding pick up
        /// values the directory wrote. The PropertyChanged handler is left detached, as the caller
        /// attaches it again.
        /// </summary>
        private void UpdateBundings()
        {
            var data = this.DataSource;
            DataSourceChanged(this, new DependencyPropertyChangedEventArgs(DataSourceProperty, data, data));
            data.PropertyChanged -= data_PropertyChanged;
        }

        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            // Unsubscribed around the directory call so that bulk field writes do not trigger
            // type-change prompts and redraws; the line after this call subscribes again.
            DataSource.PropertyChanged -= data_PropertyChanged;
            OpenSprav();
            DataSource.PropertyChanged += data_PropertyChanged;
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(Sprav.Kato).Exec(DataSource.BranchDescription, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the language directory with no target object, so nothing on the Declarant is
        /// filled by this call.
        /// </summary>
        private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(Sprav.Language).Exec(null, null);
        }

        /// <summary>
        /// Holds single digits only. A text composition is accepted only when it is exactly one of
        /// these strings, so multi-character input such as a paste of "12" is blocked.
        /// </summary>
        private readonly string[] _ptnmatch = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
        private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!_ptnmatch.Contains(e.Text))
            {
                e.Handled = true;
            }
        }

        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(Sprav.Language).Exec(DataSource, null);
        }

        /// <summary>
        /// Requires a name. The Declarant is copied into a new record, which is given any existing
        /// key found by name before Save, so an update keeps that key. The record is then replaced
        /// or added in the in-memory list and focused.
        /// </summary>
        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(DataSource.OrganizationName))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Не заполненно поле организация", "Внимание", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            BrokerDataClasses.Spr.sprForeignPersonsRec p = new BrokerDataClasses.Spr.sprForeignPersonsRec { };
            p.Assign(this.DataSource);
            fSprForeignPersons.AssignExistingKeyByName(p);
            p.Save();
            fSprForeignPersons.ReplaceOrAddInMemory(p);
            this.view.FocusedRow = p;
        }

        /// <summary>
        /// Copies the focused saved person into the Declarant. A focused row that is not a person
        /// record, or no row at all, changes nothing.
        /// </summary>
        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.Spr.sprForeignPersonsRec p = grid.GetFocusedRow() as BrokerDataClasses.Spr.sprForeignPersonsRec;
            if (p != null)
            {
                DataSource.Assign(p);
            }
        }

        /// <summary>
        /// Focuses the first saved person whose Name contains the typed text, compared in upper
        /// case; for example, "ab" matches "TABLE". Empty text leaves the focus where it is.
        /// </summary>
        private void eOrganizationNameIn_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(eOrganizationNameIn.Text))
            {
                for (int i = 0; i < fSprForeignPersons.List.Count; i++)
                {
                    if (((BrokerDataClasses.Spr.sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationNameIn.Text.ToUpper()))
                    {
                        view.FocusedRow = fSprForeignPersons.List[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ClassKeyUp, focus moves on from the sender itself.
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
        /// Only double-clicks that start on a cell editor or a TextBlock open the picker. Clicks on
        /// other parts of the grid are ignored.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DevExpress.Xpf.Grid.CellEditor || e.OriginalSource is TextBlock)
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
        }

        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource, null);
        }
        /// <summary>
        /// The selected index is stored in DataSource.Tab and restored the next time this Declarant
        /// is assigned. RefreshITN runs even without a DataSource, since it checks for null itself.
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
        /// Any tab other than TabRu, including TabIn, sets both the main and branch ITN to KZ.
        /// </summary>
        private void RefreshTabs()
        {
            if (IsTD) return;
            if (TabControl.SelectedItem == TabRu)
            {
                DataSource.ITN.CountryProgram = CountryProgram.RU;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.RU;
            }
            else
            {
                DataSource.ITN.CountryProgram = CountryProgram.KZ;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.KZ;
            }
        }
        private void RefreshITN()
        {
            // Runs on every tab change, so NoFindRNN always follows the selected index.
            if (DataSource!=null) 
            {
                // Поиск по базе выполняется только на первой вкладке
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
        /// Each country tab's radio handlers write the same IsOrganization, so a choice made on one
        /// tab is reflected on the others through data_PropertyChanged.
        /// </summary>
        private void rbOrgRu_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgRu.IsChecked == true;
            RedrawRu();
        }

        /// <summary>
        /// Reads rbOrgRu rather than its own button, so the value written is rbOrgRu's checked
        /// state at the moment this handler runs.
        /// </summary>
        private void rbFizRu_Checked(object sender, RoutedEventArgs e)
        {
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
        /// Validates the name, then the BIN. Any BIN of 12 or more characters passes the length
        /// check, while 11 fails. The same BIN or the exact same name already present in the
        /// directory also stops the add.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "") { MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            DataSource.ITN.RNN = null; // Удаляем RNN, чтобы не было ошибки при попытке редактировать ВЭД
            // RNN has already been set to null at this point, even when one of the following
            // checks returns early.
            if (DataSource.ITN.BIN == null || DataSource.ITN.BIN.Trim() == "") { MessageBox.Show("БИН\\ИИН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            if (DataSource.ITN.BIN.Length < 12) { MessageBox.Show("БИН\\ИИН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            sprParticipantsVED pVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(Sprav.BranchActivity);
            foreach (sprParticipantsVEDRec rec in pVED.List)
            {
                if (rec.ITN.BIN != null && rec.ITN.BIN == DataSource.ITN.BIN) { MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            }
            foreach (sprParticipantsVEDRec rec in pVED.List)
            {
                if (rec.Name == DataSource.OrganizationName) { MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                
            }
            // The new record is built from the Declarant, saved, added to both directory lists,
            // and then given to Exec, so the Declarant is filled from the record just saved.
            sprParticipantsVEDRec p = new sprParticipantsVEDRec();
            p.NameLang = Sprav.LangRu;
            p.Name = DataSource.OrganizationName;
            p.IdentityCard.Assign(DataSource.IdentityCard);
            p.BIN = DataSource.BIN;
            p.OKPO = DataSource.OKPO;

            // Заменяем код языка на идентификатор записи справочника языков
            object valNameLang = AppData.Dictionarys.GetDictionary(Sprav.Language).Find("ISO6391", DataSource.NameLang);
            // When no language record matches the code held in NameLang, 0 is stored in place of a
            // record ID.
            if (valNameLang == null) { p.NameLang = 0; }
            else p.NameLang = ((sprLanguageRec)valNameLang).ID;
            
            p.Address.Assign(DataSource.Address);
            p.ITN.Assign(DataSource.ITN);
            p.IsFiz = !DataSource.IsOrganization;
            p.IsRussian = false;
            pVED.OriginalList.Add(p);
            pVED.List.Add(p);
            p.ITN.CountryProgram = CountryProgram.KZ;
            p.Save();

            // A branch record is created only when the branch has a non-blank name. It is linked
            // through p.ID, read after p has been saved, and added to all three branch lists
            // before its own Save.
            if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
            {
                sprFilials filials = (sprFilials)AppData.Dictionarys.GetDictionary(Sprav.Filials);
                var fp = new sprFilialRec();
                fp.Lang = pVED.Language;
                fp.OrgID = p.ID;
                fp.Name = DataSource.BranchDescription.OrganizationName;
                fp.Addr.Assign(DataSource.BranchDescription.Address);
                fp.KPP = DataSource.BranchDescription.KPP;
                fp.ITN.Assign(DataSource.BranchDescription.ITN);
                fp.BIN = DataSource.BranchDescription.BIN;
                fp.NameLang = DataSource.BranchDescription.NameLang;
                fp.ITN.CountryProgram = CountryProgram.KZ;
                filials.FullList.Add(fp);
                filials.OriginalList.Add(fp);
                filials.List.Add(fp);
                fp.Save();
            }

            pVED.Exec(DataSource, p);
        }

        /// <summary>
        /// The Russian INN must be exactly 10 or 12 characters. It must also be unique in the
        /// directory, and the name must not match an existing entry exactly.
        /// </summary>
        private void bAddVedRu_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "") { MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            if (DataSource.ITN.RuIIN == null || DataSource.ITN.RuIIN.Trim() == "") { MessageBox.Show("ИНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            if (DataSource.ITN.RuIIN.Length != 10 && DataSource.ITN.RuIIN.Length != 12) { MessageBox.Show("ИНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            sprParticipantsVED pVED = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(Sprav.BranchActivity);
            foreach (sprParticipantsVEDRec rec in pVED.List)
            {
                if (rec.ITN.RuIIN == DataSource.ITN.RuIIN) { MessageBox.Show("ИНН не уникальный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            }
            foreach (sprParticipantsVEDRec rec in pVED.List)
            { 
                if (rec.Name == DataSource.OrganizationName) { MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            }
            // The record work runs between BeginRussian and EndRussian, and the finally block ends
            // the Russian mode even if Save or Exec throws.
            pVED.BeginRussian();
            try
            {
                sprParticipantsVEDRec p = new sprParticipantsVEDRec();
                p.NameLang = Sprav.LangRu;
                p.Name = DataSource.OrganizationName;
                p.KrName = DataSource.ShortName;
                p.IdentityCard.Assign(DataSource.IdentityCard);
                p.OKPO = DataSource.OKPO;

                // Заменяем код языка на идентификатор записи справочника языков
                object valNameLang = AppData.Dictionarys.GetDictionary(Sprav.Language).Find("ISO6391", DataSource.NameLang);
                // As on the KZ path, a language code that is not found stores 0.
                if (valNameLang == null)
                    p.NameLang = 0;
                else
                p.NameLang = ((sprLanguageRec)valNameLang).ID;

                p.Address.Assign(DataSource.Address);
                p.ITN.Assign(DataSource.ITN);
                p.IsFiz = !DataSource.IsOrganization;
                p.IsRussian = true;
                pVED.List.Add(p);
                p.ITN.CountryProgram = CountryProgram.RU;
                p.Save();

                // Same branch-record rule as the KZ path, but with the RU country program and
                // without copying BIN.
                if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
                {
                    sprFilials filials = (sprFilials)AppData.Dictionarys.GetDictionary(Sprav.Filials);
                    var fp = new sprFilialRec();
                    fp.Lang = pVED.Language;
                    fp.OrgID = p.ID;
                    fp.Name = DataSource.BranchDescription.OrganizationName;
                    fp.Addr.Assign(DataSource.BranchDescription.Address);
                    fp.KPP = DataSource.BranchDescription.KPP;
                    fp.ITN.Assign(DataSource.BranchDescription.ITN);
                    fp.NameLang = DataSource.BranchDescription.NameLang;
                    fp.ITN.CountryProgram = CountryProgram.RU;
                    filials.FullList.Add(fp);
                    filials.OriginalList.Add(fp);
                    filials.List.Add(fp);
                    fp.Save();
                }

                pVED.Exec(DataSource, p);
            }
            finally
            {
                pVED.EndRussian();
            }
        }

        private void bAddVedBl_Click(object sender, RoutedEventArgs e)
        {

        }

        private void linkNameObBl_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Same pattern as the RU pair: both BL radio handlers read rbOrgBl.
        /// </summary>
        private void rbOrgBl_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }
        /// <summary>
        /// Mirrors RedrawRu for the BL tab, reading IsOrganization directly.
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
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Clears the branch and closes the KZ expander. Redraw reopens it only if
        /// BranchDescription still reports non-empty after Clear.
        /// </summary>
        private void btClick_ClearFilialInfo(object sender, RoutedEventArgs e)
        {
            this.DataSource.BranchDescription.Clear();
            this.expander1.IsExpanded = false;
            this.Redraw();
        }

        /// <summary>
        /// Forwards the click to eITN1's RNN link, so both links run the same directory lookup.
        /// </summary>
        private void Hyperlink_OnClick_openSprVED(object sender, RoutedEventArgs e)
        {
            this.eITN1.linkRNN.DoClick();
        }

        /// <summary>
        /// Forwards to linkNameOb, which runs linkNameOb_Click and its branch lookup.
        /// </summary>
        private void Hyperlink_OnClick_openSprBranch(object sender, RoutedEventArgs e)
        {
            this.linkNameOb.DoClick();
        }
    }
}
