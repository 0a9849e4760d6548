/*
 * A WPF control that edits one DeclInfo through its DataSource dependency property and shows it on
 * several tabs. Each assignment runs DataSourceChanged. It rebuilds the tab set for
 * AppData.CountryProgram, syncs the organization/individual radio pairs and creates two-way
 * bindings from the main, In, Ru and Bl editor sets to the same DeclInfo, its BranchDescription
 * and their Address and ITN objects. It then attaches data_PropertyChanged, which confirms and
 * carries out switches of IsOrganization and redraws every tab. The button and link handlers open
 * reference dictionaries from AppData.Dictionarys that fill the DeclInfo, or save it into the
 * participants or foreign-persons dictionaries. Nearly every handler dereferences DataSource, so
 * DataSource must be assigned before the user can interact with the control.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Core;
using BrokerDataClasses.StatementDT;
using System.Windows.Documents;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace Broker.StatementDT
{
    /// <summary>
    /// Interaction logic for eDeclInfo.xaml
    /// </summary>
    public partial class eDeclInfo : UserControl
    {
        /// <summary>
        /// The ten single-digit strings. eBIN1_PreviewTextInput compares the whole input text
        /// against them, so only text that is exactly one digit passes; a composed "12" or a letter
        /// is rejected.
        /// </summary>
        private readonly string[] _ptnmatch = new string[10] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
        /// <summary>
        /// A fixed limit of 120, applied in DataSourceChanged as MaxLength to the seven short-name
        /// and branch-name editors.
        /// </summary>
        public int MaxCapacity
        {
            get { return 120; }
        }

        /// <summary>
        /// Outside the designer, loads the sprForeignPersons dictionary into the grid. In design
        /// mode fSprForeignPersons stays null and the grid stays empty.
        /// </summary>
        public eDeclInfo()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // This is an explicit cast, so if the dictionary returned for this id is of any
                // other type, construction throws here.
                fSprForeignPersons = (sprForeignPersons) AppData.Dictionarys.GetDictionary(19);
                grid.ItemsSource = fSprForeignPersons.List;
                // Focusing the first row is done only for a non-empty list, because List[0] on an
                // empty list would throw.
                if (fSprForeignPersons.List.Count > 0)
                {
                    view.FocusedRow = fSprForeignPersons.List[0];
                }
                eITN3.RnnAsLink = false;
            }
            // This is set for eITN2 in both runtime and design mode, while eITN3 is set only at
            // runtime.
            eITN2.RnnAsLink = false;
        }

        /// <summary>
        /// Static, so it is shared by every eDeclInfo instance and holds whichever control's
        /// DataSource changed last. Only DataSourceChanged reads it; the instance methods declare
        /// their own local fThis = this instead.
        /// </summary>
        private static eDeclInfo fThis;

        #region DataSource
        /// <summary>
        /// The default value is null and the only metadata is the change callback. WPF calls
        /// DataSourceChanged only when a different object is assigned, which is why UpdateBundings
        /// calls the callback directly to rebuild for the same object.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource",
            typeof (DeclInfo), typeof (eDeclInfo), new PropertyMetadata(DataSourceChanged));
        public DeclInfo DataSource
        {
            get { return ((DeclInfo) GetValue(DataSourceProperty)); }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion DataSource

        /// <summary>
        /// Set only by the constructor at runtime. bCheckIn_Click,
        /// eOrganizationNameIn_EditValueChanged, grid_MouseDoubleClick and linkFIO_Click all
        /// dereference it.
        /// </summary>
        private sprForeignPersons fSprForeignPersons;
        /// <summary>
        /// Runs on every assignment of DataSource, and again when UpdateBundings reruns it for the
        /// same object. Tabs are rebuilt first, with SelectionChanged detached, so that
        /// TabControl_SelectionChanged does not write DeclInfo.Tab while the tab set is being
        /// replaced. fThis becomes this control.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = (eDeclInfo) sender;
            fThis.TabControl.SelectionChanged -= fThis.TabControl_SelectionChanged;
            fThis.TabControl.Items.Clear();
            // For RK the order ends up TabKz, TabIn, and for RUS it is TabRu, TabIn, so index 0 is
            // always the country tab. Any other CountryProgram leaves the tab control empty.
            if (AppData.CountryProgram == CountryProgram.RK)
            {
                fThis.TabControl.Items.Add(fThis.TabIn);
                fThis.TabControl.Items.Insert(0, fThis.TabKz);
                fThis.TabControl.SelectedItem = fThis.TabKz;
            }
            else if (AppData.CountryProgram == CountryProgram.RUS)
            {
                fThis.TabControl.Items.Add(fThis.TabIn);
                fThis.TabControl.Items.Insert(0, fThis.TabRu);
                fThis.TabControl.SelectedItem = fThis.TabRu;
                // Only the RUS program hides eITN3 and gives eAddressIn a fixed margin. These
                // layout changes are not undone if a later assignment runs under RK.
                fThis.eITN3.Visibility = Visibility.Hidden;
                fThis.eAddressIn.Margin = new Thickness(10, 211, 0, 0);
            }
            fThis.TabControl.SelectionChanged += fThis.TabControl_SelectionChanged;
            // The null check comes after the tab rebuild, so a null assignment has already cleared
            // and re-added the tabs before the exception is thrown.
            if (e.NewValue == null)
                throw new Exception("eDeclarant.DataSource не может быть null.");
            if (e.NewValue is DeclInfo)
            {
                eDeclInfo sender2 = (eDeclInfo) sender;
                var data = (DeclInfo) e.NewValue;
                // Detaching from the old object stops its changes from reaching this control. When
                // UpdateBundings passes the same object as old and new, this removal and the
                // attach below together leave exactly one subscription.
                if (e.OldValue is DeclInfo) ((DeclInfo) e.OldValue).PropertyChanged -= sender2.data_PropertyChanged;
                // The limit is set again on every assignment, which keeps it in effect regardless
                // of what the XAML declares.
                sender2.eKrName.MaxLength = sender2.MaxCapacity;
                sender2.eKrNameRu.MaxLength = sender2.MaxCapacity;
                sender2.eKrNameIn.MaxLength = sender2.MaxCapacity;
                sender2.eNameOb.MaxLength = sender2.MaxCapacity;
                sender2.eNameObRu.MaxLength = sender2.MaxCapacity;
                sender2.eKrNameBl.MaxLength = sender2.MaxCapacity;
                sender2.eNameObBl.MaxLength = sender2.MaxCapacity;

                // The three radio pairs are set before data_PropertyChanged is attached below.
                // Checked handlers that these assignments raise write IsOrganization back with the
                // same value, and none of that reaches the confirmation logic.
                sender2.rbOrg.IsChecked = data.IsOrganization;
                sender2.rbFiz.IsChecked = !data.IsOrganization;

                sender2.rbOrgRu.IsChecked = data.IsOrganization;
                sender2.rbFizRu.IsChecked = !data.IsOrganization;

                sender2.rbOrgBl.IsChecked = data.IsOrganization;
                sender2.rbFizBl.IsChecked = !data.IsOrganization;

                // SelectionChanged is attached again at this point. If data.Tab differs from the
                // current index, TabControl_SelectionChanged runs, writes Tab back and calls
                // RefreshTabs.
                sender2.TabControl.SelectedIndex = data.Tab;
                // All three redraws read DataSource, which already holds the new object because
                // WPF stores the value before it invokes the callback.
                sender2.Redraw();
                sender2.RedrawRu();
                sender2.RedrawBl();
                data.PropertyChanged += sender2.data_PropertyChanged;

                //Переходный период
                if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2 && sender2.cbContractorIndicator.Items.Count > 2)
                {
                    // Index 2 is the third "3" item. It is removed from all four combo boxes only
                    // while they still hold it, so later assignments leave the lists as they are.
                    sender2.cbContractorIndicator.Items.RemoveAt(2);
                    sender2.cbContractorIndicatorRu.Items.RemoveAt(2);
                    sender2.cbContractorIndicatorBl.Items.RemoveAt(2);
                    sender2.cbContractorIndicator2.Items.RemoveAt(2);
                }
               
                // OrganizationName, ShortName, NameLang, Address, IdentityCard and ITN are each
                // bound two-way to one editor on every tab. An edit made on one tab reaches the
                // same DeclInfo property that the other tabs display.
                Binding binding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eOrganizationName.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eKrName.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eLang.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                {Source = data, Mode = BindingMode.TwoWay};
                // Address is bound to the custom eAddress control's own DataSourceProperty rather
                // than to an EditValue. A replaced Address object therefore flows through this
                // path binding.
                sender2.eAddress.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);

                binding = new Binding("IdentityCard")
                {Source = data, Mode = BindingMode.TwoWay};
                sender2.eIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, binding);

                // The parent info is stamped on the ITN object before it is bound. The main ITN is
                // marked FillDecl.decl and the branch ITN (below) is marked FillDecl.department,
                // and both point at this DeclInfo. The Ru and Bl ITN editors bind to these same
                // objects.
                data.ITN.ParentFillType = FillDecl.decl;
                data.ITN.ParentObject = data;
                binding = new Binding("ITN")
                {Source = data, Mode = BindingMode.TwoWay};
                // eITN1 and eITN3 edit the same data.ITN instance. eITN3 is hidden under the RUS
                // program.
                sender2.eITN1.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);
                binding = new Binding("ITN") {Source = data, Mode = BindingMode.TwoWay};
                sender2.eITN3.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);

                // The contact editors bind to data.Address captured at this moment, not through a
                // path. A replaced Address is picked up only through the rebind in
                // data_PropertyChanged, which recreates the eContacts and eInContacts bindings.
                sender2.eContacts.SetBinding(FrameworkElement.DataContextProperty,
                    new Binding("Contacts")
                    {
                        Source = data.Address,
                        Mode = BindingMode.TwoWay
                    });


                // The branch bindings take the BranchDescription object present at this moment as
                // their Source. A BranchDescription that is replaced later is picked up only when
                // this callback runs again, as it does through UpdateBundings.
                binding = new Binding("OrganizationName")
                {Source = data.BranchDescription, Mode = BindingMode.TwoWay};
                sender2.eNameOb.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                {Source = data.BranchDescription, Mode = BindingMode.TwoWay};
                sender2.eAddressObosob.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);

                data.BranchDescription.ITN.ParentFillType = FillDecl.department;
                data.BranchDescription.ITN.ParentObject = data;
                binding = new Binding("ITN")
                {Source = data.BranchDescription, Mode = BindingMode.TwoWay};
                sender2.eITN2.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);

                // The branch contacts bind to BranchDescription.Address captured now.
                // data_PropertyChanged recreates only the eContacts and eInContacts bindings, so
                // this one is refreshed only by rerunning the callback.
                sender2.eBranchDescriptionContacts.SetBinding(FrameworkElement.DataContextProperty,
                    new Binding("Contacts")
                    {
                        Source = data.BranchDescription.Address,
                        Mode = BindingMode.TwoWay
                    });

                // The In tab has no IdentityCard or ITN editor of its own in this block. It shares
                // the name, short name, language and address properties with the other tabs.
                binding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eOrganizationNameIn.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eKrNameIn.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eLangIn.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                { Source = data, Mode = BindingMode.TwoWay };
                sender2.eAddressIn.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);

                sender2.eInContacts.SetBinding(FrameworkElement.DataContextProperty,
                    new Binding("Contacts")
                    {
                        Source = data.Address,
                        Mode = BindingMode.TwoWay
                    });


                binding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eOrganizationNameRu.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eKrNameRu.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eLangRu.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                { Source = data, Mode = BindingMode.TwoWay };
                sender2.eAddressRu.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);

                binding = new Binding("IdentityCard")
                    { Source = data, Mode = BindingMode.TwoWay };
                sender2.eIdentityCardRu.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, binding);

                // eITNRu binds the same ITN instance as eITN1. RefreshTabs switches that
                // instance's CountryProgram when the Ru tab is selected.
                binding = new Binding("ITN")
                { Source = data, Mode = BindingMode.TwoWay };
                sender2.eITNRu.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);

                binding = new Binding("OrganizationName")
                { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                sender2.eNameObRu.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                sender2.eAddressObosobRu.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);
                binding = new Binding("ITN")
                { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                sender2.eITNRuOb.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);

                // The Bl editor set mirrors the Ru set one for one, including the branch name,
                // address and ITN bound to BranchDescription.
                binding = new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eOrganizationNameBl.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("ShortName") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eKrNameBl.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("NameLang") { Source = data, Mode = BindingMode.TwoWay };
                sender2.eLangBl.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                { Source = data, Mode = BindingMode.TwoWay };
                sender2.eAddressBl.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);

                binding = new Binding("IdentityCard")
                    { Source = data, Mode = BindingMode.TwoWay };
                sender2.eIdentityCardBl.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, binding);

                binding = new Binding("ITN")
                    { Source = data, Mode = BindingMode.TwoWay };
                sender2.eITNBl.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);

                binding = new Binding("OrganizationName")
                    { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                sender2.eNameObBl.SetBinding(BaseEdit.EditValueProperty, binding);

                binding = new Binding("Address")
                    { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                sender2.eAddressObosobBl.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, binding);

                binding = new Binding("ITN")
                    { Source = data.BranchDescription, Mode = BindingMode.TwoWay };
                sender2.eITNBlOb.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, binding);


                // These run last so that ITN.CountryProgram and NoFindRNN match the tab selected
                // from data.Tab above.
                sender2.RefreshTabs();
                sender2.RefreshITN();
            }
            else
                throw new Exception("Declarant.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName +
                                    "\"");
        }

        /// <summary>
        /// Returns true at once when the switch would lose nothing. Otherwise the result is the
        /// user's answer to the confirmation dialog.
        /// </summary>
        private static bool CanChangeType(DeclInfo data)
        {
            var result = true;
            if (HasInternalData(data)) result = isUserAcceptDelete(data);
            return result;
        }

        /// <summary>
        /// This is called after IsOrganization has already changed, so it tests the data the new
        /// type does not use. Switching to organization (true) checks whether IdentityCard holds
        /// anything; switching to individual checks BranchDescription.
        /// </summary>
        private static bool HasInternalData(DeclInfo data)
        {
            bool result = data.IsOrganization;
            if (result)
                return !data.IdentityCard.IsEmpty();

            return !data.BranchDescription.IsEmpty();
        }

        /// <summary>
        /// The question shown depends on the new IsOrganization value, in the same way as in
        /// HasInternalData. Only the Yes answer returns true; No or closing the box returns false.
        /// </summary>
        private static bool isUserAcceptDelete(DeclInfo data)
        {
            bool result2 = data.IsOrganization;
            string str1 = "";
            if (result2)
            {
                str1 = "Вы действительно хотите удалить паспортные данные?";
            }
            else
            {
                str1 = "Вы действительно хотите удалить данные по филиалам?";
            }
            return MessageBox.Show(str1, "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Clears exactly the part that HasInternalData tested: IdentityCard for an organization,
        /// BranchDescription for an individual.
        /// </summary>
        private static void DeleteInternalData(DeclInfo data)
        {
            bool result = data.IsOrganization;
            if (result)
                data.IdentityCard.Clear();
            else
                data.BranchDescription.Clear();
        }

        /// <summary>
        /// Static, so a type switch in progress on any instance suppresses the IsOrganization
        /// branch in every instance's data_PropertyChanged until it finishes.
        /// </summary>
        private static bool isworking = false;

        /// <summary>
        /// Each control handles the DeclInfo it is bound to. The isworking flag stops the
        /// IsOrganization branch from re-entering, because the radio button updates below raise
        /// Checked, which writes IsOrganization again.
        /// </summary>
        private void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This local shadows the static field, so this handler always works on the control it
            // is subscribed from.
            eDeclInfo fThis = this;
            // Only an IsOrganization change enters the confirmation logic. Every other property
            // name just falls through to the redraws below.
            if (e.PropertyName == "IsOrganization" && !isworking)
            {
                isworking = true;
                if (CanChangeType(fThis.DataSource))
                {
                    // The data is deleted before the radio pairs are synced. The handler is
                    // detached meanwhile, so the Checked handlers' IsOrganization writes do not
                    // arrive back here.
                    DeleteInternalData(fThis.DataSource);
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
                    // The user declined, so the type is put back. IsOrganization has just changed,
                    // on whichever tab, so the previous type is its negation; all three radio
                    // pairs are then set to match it.
                    fThis.DataSource.IsOrganization = !fThis.DataSource.IsOrganization;
                    fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;

                    fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;

                    fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                    fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;
                    fThis.DataSource.PropertyChanged += data_PropertyChanged;
                }
                isworking = false;
            }
            // The redraws run after every property change, including changes this handler made
            // itself. They keep the identity-card visibility and the expanders in step with the
            // current data.
            fThis.Redraw();
            fThis.RedrawRu();
            fThis.RedrawBl();
            // When Address is replaced, the Contacts bindings of eContacts and eInContacts are
            // recreated, because they were created with the old Address object as their Source.
            if (e.PropertyName == "Address")
            {
                fThis.eContacts.SetBinding(FrameworkElement.DataContextProperty,
                    new Binding("Contacts") { Source = fThis.DataSource.Address, Mode = BindingMode.TwoWay });
                fThis.eInContacts.SetBinding(FrameworkElement.DataContextProperty,
                    new Binding("Contacts") { Source = fThis.DataSource.Address, Mode = BindingMode.TwoWay });
            }
        }

        #region GUI

        /// <summary>
        /// Writes true when rbOrg is checked and false otherwise. It needs a non-null DataSource,
        /// and through DeclInfo.PropertyChanged the write reaches data_PropertyChanged.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrg.IsChecked == true;
            Redraw();
        }

        /// <summary>
        /// Tag must hold a LayerManager. With anything else the as-cast yields null and the call
        /// throws. The control's own ZIndex identifies which layer to leave.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// The branch expander is only ever opened here, never closed.
        /// </summary>
        private void Redraw()
        {
            // The main tab bases visibility on rbOrg's checked state, while RedrawRu and RedrawBl
            // read DataSource.IsOrganization.
            eDeclInfo fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
                fThis.expander1.IsExpanded = true;
            // For an organization the identity card is collapsed; for an individual it is shown.
            if (fThis.rbOrg.IsChecked == true)
                fThis.eIdentityCard.Visibility = Visibility.Collapsed;
            else
                fThis.eIdentityCard.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same logic as Redraw for the Ru tab, using expanderRu and eIdentityCardRu.
        /// </summary>
        private void RedrawRu()
        {
            eDeclInfo fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
                fThis.expanderRu.IsExpanded = true;
            if (fThis.DataSource.IsOrganization)
                fThis.eIdentityCardRu.Visibility = Visibility.Collapsed;
            else
                fThis.eIdentityCardRu.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Because Redraw opens expander1 whenever BranchDescription is not empty, collapsing it
        /// while branch data exists opens it again at once.
        /// </summary>
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            Redraw();
        }
        /// <summary>
        /// This handler also calls Redraw, so the collapse is reversed whenever the branch data is
        /// non-empty.
        /// </summary>
        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// The branch fields are reset only when the participants dictionary's Exec returns true.
        /// The branch then starts empty for the newly chosen declarant.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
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
        /// First finds the participants record matching the current DeclInfo. That record's ID
        /// selects the branch list loaded with the extra arguments; a missing record or an empty
        /// list only shows a message.
        /// </summary>
        private void linkNameOb_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec vedrec =
                AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
            if (vedrec != null)
            {
                var dicf = (sprFilials) AppData.Dictionarys.GetDictionary(21, 570, vedrec.ID);
                if (dicf.List.Count > 0)
                {
                    // Exec fills BranchDescription, and the branch editors bound to that object
                    // show the result.
                    dicf.Exec(DataSource.BranchDescription, null);
                }
                else
                {
                    MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
                MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK,
                   MessageBoxImage.Information);

        }

        /// <summary>
        /// On Enter, pushes the sender's binding into the source first and then moves focus
        /// forward. The value is therefore committed even though focus leaves by keyboard.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Runs dictionary 29 against the DeclInfo itself; lBrKato_Click runs the same dictionary
        /// against BranchDescription.
        /// </summary>
        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec(DataSource, null);
        }

        /// <summary>
        /// Same pattern with dictionary 28: this handler targets the DeclInfo and lBrKategory_Click
        /// targets its BranchDescription.
        /// </summary>
        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec(DataSource, null);
        }
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        /// <summary>
        /// After the reference-book dialog, the DataSource change callback is rerun for the same
        /// object so that every binding and all tab state are rebuilt from the filled object.
        /// </summary>
        private void OpenSprav()
        {
            // The record currently matching the DeclInfo is passed to Exec as the preselected one.
            // It is null when nothing matches or when the record is of another type.
            object uslovie = DataSource;
            var selectedRec = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(uslovie) as sprParticipantsVEDRec;
            AppData.Dictionarys.GetDictionary(20).Exec(DataSource, selectedRec);
            UpdateBundings();
        }

        /// <summary>
        /// Reruns DataSourceChanged for the current object without assigning null, which the
        /// callback rejects. The PropertyChanged handler is left detached, as the caller attaches
        /// it again.
        /// </summary>
        private void UpdateBundings()
        {
            DeclInfo data = DataSource;
            DataSourceChanged(this, new DependencyPropertyChangedEventArgs(DataSourceProperty, data, data));
            data.PropertyChanged -= data_PropertyChanged;
        }

        /// <summary>
        /// The handler is detached around the dictionary fill so that IsOrganization changes coming
        /// from the record do not prompt for deletion. UpdateBundings leaves it detached, so it is
        /// attached once.
        /// </summary>
        void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            DataSource.PropertyChanged -= data_PropertyChanged;
            OpenSprav();
            DataSource.PropertyChanged += data_PropertyChanged;
        }

        /// <summary>
        /// The branch counterpart of lKato_Click.
        /// </summary>
        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the language dictionary with no target object, unlike linkLang_Click, which passes
        /// DataSource to be filled.
        /// </summary>
        private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(26).Exec(null, null);
        }

        private void eBIN1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the character from reaching the editor.
            if (_ptnmatch.Contains(e.Text) == false)
            {
                e.Handled = true;
            }
        }

        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(26).Exec(DataSource, null);
        }

        /// <summary>
        /// Stores the current declarant in the foreign-persons dictionary. An existing entry with
        /// the same Name is replaced; otherwise a new one is added.
        /// </summary>
        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(DataSource.OrganizationName))
            {
                DXMessageBox.Show("Не заполненно поле организация","Внимание",MessageBoxButton.OK,MessageBoxImage.Error);
                return;
            }
            var rec = new sprForeignPersonsRec();
            rec.Assign(DataSource);
            int ind = -1;
            // Only the first exact, case-sensitive Name match is taken. For example, if "ABC" sits
            // at index 3, rec takes that entry's ID and Lang and replaces List[3].
            for (int i = 0; i < fSprForeignPersons.List.Count; i++)
            {
                var recold = (sprForeignPersonsRec) fSprForeignPersons.List[i];
                if (recold.Name == rec.Name)
                {
                    rec.ID = recold.ID;
                    rec.Lang = recold.Lang;
                    ind = i;
                    break;
                }
            }
            // The record is saved before the list is updated, so a Save that throws leaves the
            // list unchanged.
            rec.Save();
            if (ind > -1)
            {
                fSprForeignPersons.List[ind] = rec;
            }
            else
            {
                // OriginalList is extended only for a new name; a replaced entry changes List
                // alone.
                fSprForeignPersons.OriginalList.Add(rec);
                fSprForeignPersons.List.Add(rec);
            }
            // The saved record becomes the focused grid row in both the replace and the add case.
            view.FocusedRow = rec;
        }

        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no row is focused or when the focused row is not an
            // sprForeignPersonsRec.
            var rec = grid.GetFocusedRow() as sprForeignPersonsRec;
            if (rec !=null)
            {
                DataSource.Assign(rec);
            }
        }

        /// <summary>
        /// A case-insensitive substring search that focuses the first grid row whose Name contains
        /// the typed text. For example, typing "ltd" focuses the first Name containing "LTD". Empty
        /// text leaves the focus where it was.
        /// </summary>
        private void eOrganizationNameIn_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(eOrganizationNameIn.Text))
            {
                for (int i = 0; i < fSprForeignPersons.List.Count; i++)
                {
                    if (((sprForeignPersonsRec) fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationNameIn.Text.ToUpper()))
                    {
                        view.FocusedRow = fSprForeignPersons.List[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ClassKeyUp, this moves focus from the sender itself rather than from
        /// Keyboard.FocusedElement.
        /// </summary>
        private void eOrganizationNameIn_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Utils.RefreshBinding(sender);
                (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void eOrganizationNameIn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void eOrganizationNameIn_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Opens the foreign-persons dictionary only when the double click comes from a cell editor
        /// or a TextBlock. Other sources leave the DeclInfo untouched.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is CellEditor || e.OriginalSource is TextBlock)
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
        }

        /// <summary>
        /// The same dictionary call as a grid double click, with no condition on the click source.
        /// </summary>
        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource, null);
        }

        /// <summary>
        /// Stores the selected index in DeclInfo.Tab so that the next DataSource assignment
        /// restores it. RefreshITN runs even while DataSource is null, and it checks for null
        /// itself.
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
        /// Selects by tab object rather than index. TabRu gives RUS for both the main and branch
        /// ITN; TabKz, TabIn and no selection all give RK.
        /// </summary>
        private void RefreshTabs()
        {
            if (TabControl.SelectedItem == TabRu)
            {
                DataSource.ITN.CountryProgram = CountryProgram.RUS;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.RUS;
            }
            else
            {
                DataSource.ITN.CountryProgram = CountryProgram.RK;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.RK;
            }
        }

        /// <summary>
        /// Works by index. Index 0 is the country tab (TabKz or TabRu) and sets NoFindRNN to false;
        /// any other index, for example TabIn at 1, sets it to true. Only the main ITN is affected.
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
        /// Writes true when rbOrgRu is checked and false otherwise, like rbOrg_Checked but for the
        /// Ru tab.
        /// </summary>
        private void rbOrgRu_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgRu.IsChecked == true;
            RedrawRu();
        }

        /// <summary>
        /// Reads rbOrgRu, not rbFizRu. When rbFizRu is checked and rbOrgRu is not, this writes
        /// false.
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

        /// <summary>
        /// Delegates the branch lookup to the Ru branch ITN editor.
        /// </summary>
        private void linkNameObRu_Click(object sender, RoutedEventArgs e)
        {
            eITNRuOb.OpenRuSpr();
        }

        /// <summary>
        /// Adds the current declarant as a new RK participant. Each check returns after its own
        /// warning, in this order: name present, RNN or BIN valid, identifier unique, name unique.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // IsBiNinsteadOfRnn decides which identifier is validated. Only a minimum length is
            // enforced: an 11-character value such as "12345678901" is rejected, while 12 or more
            // characters pass.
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

            var ved = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(20);
            // The uniqueness check compares RNN whenever RNN is non-empty, even in BIN mode, and
            // compares BIN only when RNN is empty.
            if (!string.IsNullOrEmpty(DataSource.ITN.RNN))
            {
                foreach (sprParticipantsVEDRec rec in ved.List)
                {
                    if (rec.ITN.RNN != null && rec.ITN.RNN == DataSource.ITN.RNN)
                    {
                        MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой РНН уже есть в справочнике)", "Внимание!",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            else
            {
                foreach (sprParticipantsVEDRec rec in ved.List)
                {
                    if (rec.ITN.BIN != null && rec.ITN.BIN == DataSource.ITN.BIN)
                    {
                        MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой БИН\\ИИН уже есть в справочнике)",
                            "Внимание!",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            // The name check uses exact, case-sensitive equality. "Abc" and "ABC" count as
            // different names.
            foreach (sprParticipantsVEDRec rec in ved.List)
            {
                if (rec.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!",
                        "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            var newrec = new sprParticipantsVEDRec();

            newrec.NameLang = 570;
            newrec.Name = DataSource.OrganizationName;
            newrec.KrName = DataSource.ShortName;
            newrec.IdentityCard.Assign(DataSource.IdentityCard);
            newrec.BIN = DataSource.BIN;
            newrec.OKPO = DataSource.OKPO;

            // The ISO code in NameLang is looked up in the language dictionary. If no entry
            // matches, NameLang becomes 0; otherwise it takes the entry's ID.
            object iso = AppData.Dictionarys.GetDictionary(26).Find("ISO6391", DataSource.NameLang);
            if (iso == null)
                newrec.NameLang = 0;
            else
                newrec.NameLang = ((sprLanguageRec)iso).ID;

            newrec.Address.Assign(DataSource.Address);
            newrec.ITN.Assign(DataSource.ITN);
            newrec.IsFiz = !DataSource.IsOrganization;
            newrec.IsRussian = false;
            // The new record is added to OriginalList and List before it is saved.
            ved.OriginalList.Add(newrec);
            ved.List.Add(newrec);
            // CountryProgram is set after ITN.Assign, so the saved record carries RK whatever the
            // copied ITN held.
            newrec.ITN.CountryProgram = CountryProgram.RK;
            newrec.Save();

            // A branch record is created only when the branch name is non-blank. Its OrgID is read
            // from newrec after newrec.Save(), and the record goes into FullList, OriginalList and
            // List before its own Save.
            if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
            {
                var filials = (sprFilials) AppData.Dictionarys.GetDictionary(21);
                var newrecfilial = new sprFilialRec();
                newrecfilial.Lang = ved.Language;
                newrecfilial.OrgID = newrec.ID;
                newrecfilial.Name = DataSource.BranchDescription.OrganizationName;
                newrecfilial.Addr.Assign(DataSource.BranchDescription.Address);
                newrecfilial.KPP = DataSource.BranchDescription.KPP;
                newrecfilial.ITN.Assign(DataSource.BranchDescription.ITN);
                newrecfilial.BIN = DataSource.BranchDescription.BIN;
                newrecfilial.NameLang = DataSource.BranchDescription.NameLang;
                newrecfilial.ITN.CountryProgram = CountryProgram.RK;
                filials.FullList.Add(newrecfilial);
                filials.OriginalList.Add(newrecfilial);
                filials.List.Add(newrecfilial);
                newrecfilial.Save();
            }
            // Finally fills the DeclInfo from the newly created record through the participants
            // dictionary.
            ved.Exec(DataSource, newrec);
        }

        /// <summary>
        /// The RUS counterpart of bAddVedKz_Click. The name is checked first, then the ИНН field
        /// RuIIN, which must be exactly 10 or 12 characters (11 is rejected), then uniqueness of
        /// RuIIN and of the name.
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

            var ved = (sprParticipantsVED) AppData.Dictionarys.GetDictionary(20);
            foreach (sprParticipantsVEDRec rec in ved.List)
            {
                // DataSource's RuIIN is known to be non-blank at this point, so records with a
                // null RuIIN never match.
                if (rec.ITN.RuIIN == DataSource.ITN.RuIIN)
                {
                    MessageBox.Show("ИНН не уникальный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            foreach (sprParticipantsVEDRec rec in ved.List)
            {
                if (rec.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!",
                        "Внимание!",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // EndRussian sits in a finally block, so it runs even when Save or Exec throws.
            ved.BeginRussian();
            try
            {
                var newrec = new sprParticipantsVEDRec();

            newrec.NameLang = 570;
            newrec.Name = DataSource.OrganizationName;
            newrec.KrName = DataSource.ShortName;
            newrec.IdentityCard.Assign(DataSource.IdentityCard);
            newrec.OKPO = DataSource.OKPO;

            object iso = AppData.Dictionarys.GetDictionary(26).Find("ISO6391", DataSource.NameLang);
            if (iso == null)
                newrec.NameLang = 0;
            else
                newrec.NameLang = ((sprLanguageRec)iso).ID;

            newrec.Address.Assign(DataSource.Address);
            newrec.ITN.Assign(DataSource.ITN);
            newrec.IsFiz = !DataSource.IsOrganization;
            newrec.IsRussian = true;
                
            
            // Unlike the RK variant, the record is added to List only and gets IsRussian true and
            // the RUS CountryProgram. It also has no BIN copied.
            ved.List.Add(newrec);
            newrec.ITN.CountryProgram = CountryProgram.RUS;
            newrec.Save();

            // The branch record is built in the same order as in the RK variant, but without a BIN
            // and with the RUS CountryProgram.
            if (DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
            {
                var filials = (sprFilials) AppData.Dictionarys.GetDictionary(21);
                var newrecfilial = new sprFilialRec();
                newrecfilial.Lang = ved.Language;
                newrecfilial.OrgID = newrec.ID;
                newrecfilial.Name = DataSource.BranchDescription.OrganizationName;
                newrecfilial.Addr.Assign(DataSource.BranchDescription.Address);
                newrecfilial.KPP = DataSource.BranchDescription.KPP;
                newrecfilial.ITN.Assign(DataSource.BranchDescription.ITN);
                newrecfilial.NameLang = DataSource.BranchDescription.NameLang;
                newrecfilial.ITN.CountryProgram = CountryProgram.RUS;
                filials.FullList.Add(newrecfilial);
                filials.OriginalList.Add(newrecfilial);
                filials.List.Add(newrecfilial);
                newrecfilial.Save();
            }
            ved.Exec(DataSource, newrec);
            }
            finally
            {
                ved.EndRussian();
            }
        }

        private void bAddVedBl_Click(object sender, RoutedEventArgs e)
        {

        }

        private void linkNameObBl_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The Bl counterpart of rbOrg_Checked, followed by the Bl redraw.
        /// </summary>
        private void rbOrgBl_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Same logic as RedrawRu for the Bl tab, using expanderBl and eIdentityCardBl.
        /// </summary>
        private void RedrawBl()
        {
            eDeclInfo fThis = this;
            if (!fThis.DataSource.BranchDescription.IsEmpty())
                fThis.expanderBl.IsExpanded = true;
            if (fThis.DataSource.IsOrganization)
                fThis.eIdentityCardBl.Visibility = Visibility.Collapsed;
            else
                fThis.eIdentityCardBl.Visibility = Visibility.Visible;
        }

        private void expanderBl_Expanded(object sender, RoutedEventArgs e)
        {
            RedrawBl();
        }

        private void expanderBl_Collapsed(object sender, RoutedEventArgs e)
        {
            RedrawBl();
        }

        /// <summary>
        /// Like rbFizRu_Checked, this reads the organization button, so a checked rbFizBl writes
        /// false as long as rbOrgBl is unchecked.
        /// </summary>
        private void rbFizBl_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Clears the branch and collapses only expander1. The following Redraw opens it again only
        /// if BranchDescription still reports non-empty after Clear.
        /// </summary>
        private void btClick_ClearFilialInfo(object sender, RoutedEventArgs e)
        {
            DataSource.BranchDescription.Clear();
            expander1.IsExpanded = false;
            Redraw();
        }

        private void Hyperlink_OnClick_openSprVED(object sender, RoutedEventArgs e)
        {
            // Triggers eITN1's linkRNN programmatically, as if it had been clicked.
            eITN1.linkRNN.DoClick();
        }

        private void Hyperlink_OnClick_openSprBranch(object sender, RoutedEventArgs e)
        {
            // Triggers linkNameOb programmatically, as if it had been clicked.
            linkNameOb.DoClick();
        }

        /// <summary>
        /// Exposes eITN1's eRNN element to callers of the control.
        /// </summary>
        public UIElement DefaultElement
        {
            get { return eITN1.eRNN; }
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current DeclInfo and a fixed key to Helper.OpenInstruction.
            Helper.OpenInstruction(DataSource, "g2");
        }

        #endregion GUI
    }
}
