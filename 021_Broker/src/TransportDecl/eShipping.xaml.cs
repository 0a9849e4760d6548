/*
 * Provides the editor for a transport carrier record, with tabs that show the same carrier through
 * separate Kazakh, Russian, Belarusian and second-name editor groups, plus a grid of saved foreign
 * persons. Assigning DataSource runs DataSourceChanged, which binds every editor two-way to that
 * one carrier, syncs the organization/individual radio buttons and subscribes
 * data_PropertyChanged. A static fThis field records the control whose DataSource was assigned
 * last, and the static change handlers work through it. Tab changes write the selected index back
 * to the carrier and set its ITN country program and RNN lookup flag. Button handlers open
 * dictionaries, copy data between the carrier and the foreign-persons list, or add the carrier as
 * a new participant record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using CountryProgram = BrokerDataClasses.CountryProgram;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;
using System.Linq;
using DevExpress.Xpf.Grid;
using CommonControl;
using System.ComponentModel;


namespace Broker.TransportDecl
{
    public partial class eShipping : UserControl
    {
        /// <summary>
        /// Whitelist for eBIN1_PreviewTextInput: each entry is one digit, so any input text that is
        /// not exactly one digit is rejected.
        /// </summary>
        private readonly string[] _ptnmatch = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };

        /// <summary>
        /// Loads the foreign-persons dictionary into the grid and focuses its first row. This runs
        /// only at run time, so the designer never touches the dictionaries.
        /// </summary>
        public eShipping()
        {
            InitializeComponent();
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                // The dictionary returned for id 19 is cast to sprForeignPersons, and its List
                // becomes the grid source. bCheckIn_Click and the name search later edit that same
                // list.
                fSprForeignPersons = (sprForeignPersons)Dictionarys.GetDictionary(19);
                grid.ItemsSource = fSprForeignPersons.List;
                // Checking the count first keeps List[0] from throwing when the dictionary is
                // empty.
                if(fSprForeignPersons.List.Count>0)
                {
                    view.FocusedRow = fSprForeignPersons.List[0];
                }
                eITN3.RnnAsLink = false;
            }
        }

        #region private fields

        private sprForeignPersons fSprForeignPersons;

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Registers DataSource with DataSourceChanged as its change callback, so every assignment
        /// rebinds the whole control.
        /// </summary>
        static eShipping()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.TDTransport.Carrier), typeof(eShipping), metadata);
        }

        public BrokerDataClasses.TDTransport.Carrier DataSource
        {
            get { return (BrokerDataClasses.TDTransport.Carrier)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Rebinds the control to a new carrier. The order matters. The tab handler is detached
        /// while the three ITN editors switch country views, so those calls cannot reach
        /// TabControl_SelectionChanged. The null check then throws, and only a Carrier is accepted.
        /// The handler is moved from the old carrier to the new one, the saved tab is restored, and
        /// every editor is bound. RefreshTabs and RefreshITN run last, once DataSource is complete.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // fThis is overwritten on every assignment. The static data_PropertyChanged and
            // linkBIN_Click always act on the control that received a DataSource last.
            fThis = (eShipping)sender;
            fThis.TabControl.SelectionChanged -= fThis.TabControl_SelectionChanged;
            fThis.eITN1.SetView(CountryProgram.Kz);
            fThis.eITNRu.SetView(CountryProgram.Ru);
            fThis.eITNBl.SetView(CountryProgram.By);
            fThis.TabControl.SelectionChanged += fThis.TabControl_SelectionChanged;
            if(e.NewValue == null)
            {
                throw new Exception("eDeclarant.DataSource не может быть null.");
            }
            if(e.NewValue is BrokerDataClasses.TDTransport.Carrier)
            {
                eShipping cur = (eShipping)sender;
                var data = (BrokerDataClasses.TDTransport.Carrier)e.NewValue;
                if(e.OldValue is BrokerDataClasses.TDTransport.Carrier)
                    ((BrokerDataClasses.TDTransport.Carrier)e.OldValue).PropertyChanged -= data_PropertyChanged;

                // All three radio pairs show the same IsOrganization value, so every tab agrees on
                // organization versus individual.
                cur.rbOrg.IsChecked = data.IsOrganization;
                cur.rbFiz.IsChecked = !data.IsOrganization;

                cur.rbOrgRu.IsChecked = data.IsOrganization;
                cur.rbFizRu.IsChecked = !data.IsOrganization;

                cur.rbOrgBl.IsChecked = data.IsOrganization;
                cur.rbFizBl.IsChecked = !data.IsOrganization;

                


                // Restores the tab saved in Carrier.Tab. The selection handler is attached again
                // by now, so changing the index can call TabControl_SelectionChanged, which writes
                // the index back.
                cur.TabControl.SelectedIndex = data.Tab;

                cur.Redraw();
                cur.RedrawRu();
                cur.RedrawBl();


                data.PropertyChanged += data_PropertyChanged;

                // The same OrganizationName, ShortName, NameLang, Address and ITN properties are
                // bound again for each editor group (main, "In", Ru, Bl). Edits in any tab
                // therefore change the one shared carrier.
                System.Windows.Data.Binding binding;
                binding = new System.Windows.Data.Binding("OrganizationName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eOrganizationName.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("ShortName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eKrName.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("NameLang") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eLang.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("Address") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eAddress.SetBinding(CommonControls.eAddress.DataSourceProperty, binding);
                // Before eITN1 is bound, the ITN object is given the carrier as its parent and
                // Recepient as its fill type.
                data.ITN.ParentFillType = FillDecl.Recepient;
                data.ITN.ParentObject = data;
                binding = new System.Windows.Data.Binding("ITN") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eITN1.SetBinding(CommonControls.eITN.DataSourceProperty, binding);


                binding = new System.Windows.Data.Binding("ITN") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eITN3.SetBinding(CommonControls.eITN.DataSourceProperty, binding);
                binding = new System.Windows.Data.Binding("OrganizationName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eOrganizationNameIn.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("ShortName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eKrNameIn.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("NameLang") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eLangIn.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("Address") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eAddressIn.SetBinding(CommonControls.eAddress.DataSourceProperty, binding);


                binding = new System.Windows.Data.Binding("OrganizationName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eOrganizationNameRu.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("ShortName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eKrNameRu.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("NameLang") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eLangRu.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("Address") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eAddressRu.SetBinding(CommonControls.eAddress.DataSourceProperty, binding);
                binding = new System.Windows.Data.Binding("ITN") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eITNRu.SetBinding(CommonControls.eITN.DataSourceProperty, binding);


                binding = new System.Windows.Data.Binding("OrganizationName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eOrganizationNameBl.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("ShortName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eKrNameBl.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("NameLang") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eLangBl.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("Address") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eAddressBl.SetBinding(CommonControls.eAddress.DataSourceProperty, binding);
                binding = new System.Windows.Data.Binding("ITN") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.eITNBl.SetBinding(CommonControls.eITN.DataSourceProperty, binding);



                // These bindings use the Representative instance that exists at this moment as
                // their Source. A new Representative object is only bound after DataSourceChanged
                // runs again, for example through UpdateBundings.
                binding = new System.Windows.Data.Binding("PersonSurname") { Source = data.Representative, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.ePersonSurname.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("PersonName") { Source = data.Representative, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.ePersonName.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("PersonMiddleName") { Source = data.Representative, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.ePersonMiddleName.SetBinding(BaseEdit.EditValueProperty, binding);
                binding = new System.Windows.Data.Binding("PersonPost") { Source = data.Representative, Mode = System.Windows.Data.BindingMode.TwoWay };
                cur.ePersonPost.SetBinding(BaseEdit.EditValueProperty, binding);


                // Sets the ITN country program and the RNN lookup flag for whichever tab was just
                // restored.
                cur.RefreshTabs();
                cur.RefreshITN();
            }
            else
                throw new Exception("eShipping.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        #endregion



        /// <summary>
        /// Stores the chosen tab in the carrier, so the next DataSourceChanged opens the same tab,
        /// and updates the country program. RefreshITN runs on every change and does nothing itself
        /// while DataSource is null.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            if(DataSource != null)
            {
                DataSource.Tab = TabControl.SelectedIndex;
                RefreshTabs();
            }
            RefreshITN();
        }


        /// <summary>
        /// Shared by all instances: the control whose DataSource was assigned last.
        /// </summary>
        static eShipping fThis;
        /// <summary>
        /// Re-entrancy guard for data_PropertyChanged while it updates the radio buttons.
        /// </summary>
        static bool isworking = false;
        /// <summary>
        /// Reacts to changes on the carrier. On IsOrganization it copies the value into all three
        /// radio pairs. The handler is detached and isworking is set during this, so Checked events
        /// raised by the buttons cannot re-enter it. The Redraw calls run for every property name,
        /// not only IsOrganization.
        /// </summary>
        private static void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsOrganization" && !isworking)
            {
                isworking = true;
                fThis.DataSource.PropertyChanged -= data_PropertyChanged;
                fThis.rbOrg.IsChecked = fThis.DataSource.IsOrganization;
                fThis.rbFiz.IsChecked = !fThis.DataSource.IsOrganization;

                fThis.rbOrgRu.IsChecked = fThis.DataSource.IsOrganization;
                fThis.rbFizRu.IsChecked = !fThis.DataSource.IsOrganization;

                fThis.rbOrgBl.IsChecked = fThis.DataSource.IsOrganization;
                fThis.rbFizBl.IsChecked = !fThis.DataSource.IsOrganization;

                fThis.DataSource.PropertyChanged += data_PropertyChanged;
                isworking = false;
            }

            fThis.Redraw();
            fThis.RedrawRu();
            fThis.RedrawBl();
        }

        /// <summary>
        /// Opens expander2 whenever the representative has data. It never collapses it, so the
        /// expander stays open once any representative field is filled.
        /// </summary>
        void Redraw()
        {
            if(!fThis.DataSource.Representative.IsEmpty())
                fThis.expander2.IsExpanded = true;
        }

        void RedrawRu()
        {
        }


        void RedrawBl()
        {
        }



        /// <summary>
        /// TabRu sets the Russian country program on both the carrier ITN and the branch ITN. Every
        /// other tab, the Belarusian one included, sets the Kazakh program.
        /// </summary>
        void RefreshTabs()
        {
            if(TabControl.SelectedItem == TabRu)
            {
                DataSource.ITN.CountryProgram = CountryProgram.Ru;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.Ru;
            }
            else
            {
                DataSource.ITN.CountryProgram = CountryProgram.Kz;
                DataSource.BranchDescription.ITN.CountryProgram = CountryProgram.Kz;
            }
        }

        /// <summary>
        /// Index 0 turns RNN lookup on (NoFindRNN = false). Any other index turns it off. Example:
        /// switching from tab 0 to tab 1 sets NoFindRNN to true.
        /// </summary>
        void RefreshITN()
        {
            if(DataSource!=null)
            {
                if(TabControl.SelectedIndex == 0)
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
        /// Closes this layer through the LayerManager stored in Tag, using the control's Z index.
        /// It then clears the last layer type name.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// Copies the radio state into the carrier. That raises data_PropertyChanged, which syncs
        /// the Ru and Bl radio pairs.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrg.IsChecked == true;

            Redraw();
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
        /// When dictionary 20 returns true from Exec, every listed branch field is reset to an
        /// empty string: BIN, KPP, name, RNN and the address parts.
        /// </summary>
        private void linkINN_Click(object sender, RoutedEventArgs e)
        {
            if(Dictionarys.GetDictionary(20).Exec(DataSource, null))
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
        /// On Enter, pushes the sender's binding to its source and moves focus to the element after
        /// the one that has keyboard focus. The null check stops the cast from failing when nothing
        /// has focus.
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Return)
            {
                if(System.Windows.Input.Keyboard.FocusedElement!=null)
                {
                    Utils.RefreshBinding(sender);
                    ((System.Windows.UIElement)System.Windows.Input.Keyboard.FocusedElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }
            }
        }

        private void lKato_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(29).Exec(DataSource, null);
        }

        private void lKategory_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(28).Exec(DataSource, null);
        }

        /// <summary>
        /// Same category dictionary as lKategory_Click, but it fills the branch description instead
        /// of the carrier.
        /// </summary>
        private void lBrKategory_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(28).Exec(DataSource.BranchDescription, null);
        }

        /// <summary>
        /// Finds the participant record that matches the current carrier and opens dictionary 20 on
        /// it. UpdateBundings then rebinds all editors to the values Exec may have written.
        /// </summary>
        void OpenSprav()
        {
            var v = DataSource;
            var vd=Dictionarys.GetDictionary(20).GetDictionaryRecord(v) as sprParticipantsVEDRec;
            Dictionarys.GetDictionary(20).Exec(DataSource, vd);
            UpdateBundings();
        }

        /// <summary>
        /// Runs DataSourceChanged with the current carrier as both old and new value, which rebinds
        /// every editor and subscribes the handler again. It then removes that subscription. This
        /// relies on the caller, linkBIN_Click, adding it back afterwards.
        /// </summary>
        private void UpdateBundings()
        {
            var xa = DataSource;
            DataSourceChanged(this, new DependencyPropertyChangedEventArgs(DataSourceProperty, xa, xa));
            xa.PropertyChanged -= data_PropertyChanged;
        }

        /// <summary>
        /// Trace of the handler count: the first line removes one subscription, DataSourceChanged
        /// removes and re-adds it, UpdateBundings removes it, and the last line adds it. The
        /// carrier ends with exactly one handler, and no radio syncing happens while the dictionary
        /// writes to the carrier.
        /// </summary>
        private void linkBIN_Click(object sender, RoutedEventArgs e)
        {
            fThis.DataSource.PropertyChanged -= data_PropertyChanged;
            OpenSprav();
            fThis.DataSource.PropertyChanged += data_PropertyChanged;
        }

        private void lBrKato_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(29).Exec(DataSource.BranchDescription, null);
        }

        private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
          Dictionarys.GetDictionary(26).Exec(null, null);
        }

        /// <summary>
        /// Rejects any composed text that is not one entry of _ptnmatch. Example: "7" passes, while
        /// "a" and a two-character chunk such as "12" are blocked.
        /// </summary>
        private void eBIN1_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if(!_ptnmatch.Contains(e.Text))
                e.Handled = true;
        }

        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
          Dictionarys.GetDictionary(26).Exec(DataSource, null);
        }

        /// <summary>
        /// Saves the carrier into the foreign-persons dictionary. A record whose Name equals the
        /// new record's Name is reused: its ID and Lang are kept, it is replaced in List, and only
        /// the first such match counts. With no match, the new record is added to both OriginalList
        /// and List. The saved record is then focused in the grid.
        /// </summary>
        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(DataSource.OrganizationName))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Не заполненно поле организация", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            var v0 = new sprForeignPersonsRec();
            v0.Assign(DataSource);
            int ind2change = -1;
            for (int i = 0; i < fSprForeignPersons.List.Count; i++)
            {
                var rec = (sprForeignPersonsRec)fSprForeignPersons.List[i];
                if (rec.Name ==v0.Name)
                {
                    v0.ID = rec.ID;
                    v0.Lang = rec.Lang;
                    ind2change = i;
                    break;
                }
            }
            v0.Save();
            if (ind2change > -1)
            {
                fSprForeignPersons.List[ind2change] = v0;
            }
            else
            {
                fSprForeignPersons.OriginalList.Add(v0);
                fSprForeignPersons.List.Add(v0);
            }
            view.FocusedRow = v0;
        }

        /// <summary>
        /// Copies the focused foreign-person record into the carrier. Nothing happens when no row
        /// is focused or the row is not a sprForeignPersonsRec.
        /// </summary>
        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            var fv = grid.GetFocusedRow() as sprForeignPersonsRec;
            if (fv!=null)
                DataSource.Assign(fv);
        }

        /// <summary>
        /// Incremental lookup: focuses the first record whose upper-cased Name contains the
        /// upper-cased text. Example: typing "trans" focuses the first name containing "TRANS". An
        /// empty field leaves the focus where it is.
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
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Like ClassKeyUp, but focus moves from the sender itself rather than from the focused
        /// element.
        /// </summary>
        private void eOrganizationNameIn_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                    Utils.RefreshBinding(sender);
                    ((UIElement)sender).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        private void eOrganizationNameIn_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void eOrganizationNameIn_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Opens the foreign-persons dictionary only when the double-click comes from a cell editor
        /// or a TextBlock. Clicks that start on any other element of the grid do nothing.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(e.OriginalSource is CellEditor || e.OriginalSource is TextBlock)
            {
                fSprForeignPersons.Exec(DataSource, null);
            }
        }

        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource, null);
        }

        /// <summary>
        /// This handler and rbFizRu_Checked both read rbOrgRu. Either radio button therefore sets
        /// IsOrganization from whether the organization button is checked.
        /// </summary>
        private void rbOrgRu_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgRu.IsChecked == true;
            RedrawRu();
        }

        private void rbFizRu_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgRu.IsChecked == true;
            RedrawRu();
        }

        /// <summary>
        /// Adds the carrier to the participants dictionary under the Kazakh program. The checks run
        /// in order and stop at the first failure: the name must not be blank. The code in use
        /// (RNN, or BIN when IsBiNinsteadOfRnn is set) must be present and at least 12 characters
        /// long. The code and the name must not already be in the dictionary. Example: an
        /// 11-character RNN fails the length check before the dictionary is searched.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            if(DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if(!DataSource.ITN.IsBiNinsteadOfRnn)
            {
                if(DataSource.ITN.RNN == null || DataSource.ITN.RNN.Trim() == "")
                {
                    MessageBox.Show("РНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if(DataSource.ITN.RNN.Length < 12)
                {
                    MessageBox.Show("РНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            else
            {
                if(DataSource.ITN.BIN == null || DataSource.ITN.BIN.Trim() == "")
                {
                    MessageBox.Show("БИН\\ИИН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if(DataSource.ITN.BIN.Length < 12)
                {
                    MessageBox.Show("БИН\\ИИН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            var ved = (sprParticipantsVED)Dictionarys.GetDictionary(20);
            // Duplicate search is chosen by whether RNN is filled, not by IsBiNinsteadOfRnn. With
            // BIN mode on and a leftover RNN value, the RNN is compared instead of the BIN.
            if(!string.IsNullOrEmpty(DataSource.ITN.RNN))
            {
                foreach(sprParticipantsVEDRec item in ved.List)
                {
                    if(item.ITN.RNN != null && item.ITN.RNN == DataSource.ITN.RNN)
                    {
                        MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой РНН уже есть в справочнике)"
                            , "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }
            else
            {
                foreach(sprParticipantsVEDRec item in ved.List)
                {
                    if(item.ITN.BIN != null && item.ITN.BIN == DataSource.ITN.BIN)
                    {
                        MessageBox.Show("Такая запись в справочнике УВЭД существует! (Такой БИН\\ИИН уже есть в справочнике)"
                            , "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }

            // Exact, case-sensitive comparison: "Alpha" and "ALPHA" count as different names.
            foreach(sprParticipantsVEDRec item in ved.List)
            {
                if(item.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!"
                        , "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            var vItem = new sprParticipantsVEDRec();
            vItem.NameLang = 570;

            vItem.Name = DataSource.OrganizationName;
            vItem.KrName = DataSource.ShortName;
            vItem.IdentityCard.Assign(DataSource.IdentityCard);
            vItem.BIN = DataSource.BIN;
            vItem.OKPO = DataSource.OKPO;
            // Looks up the language record whose ISO6391 code equals the carrier's NameLang and
            // stores its ID. It stores 0 when there is no match.
            var v = Dictionarys.GetDictionary(26).Find("ISO6391", DataSource.NameLang);
            if(v == null)
                vItem.NameLang = 0;
            else
                vItem.NameLang = ((sprLanguageRec)v).ID;
            vItem.Address.Assign(DataSource.Address);
            vItem.ITN.Assign(DataSource.ITN);
            vItem.IsFiz = !DataSource.IsOrganization;
            vItem.IsRussian = false;
            // The record goes into both OriginalList and List before it is saved, so it appears in
            // the open dictionary at once.
            ved.OriginalList.Add(vItem);
            ved.List.Add(vItem);
            vItem.ITN.CountryProgram = CountryProgram.Kz;

            vItem.Save();


            // A branch record is created only when the branch name is not blank. Its OrgID is read
            // from the participant after vItem.Save(), and it is added to FullList, OriginalList
            // and List before it is saved.
            if(DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
            {
                var brDictionary = (sprFilials)Dictionarys.GetDictionary(21);

                var brItem = new sprFilialRec();
                brItem.Lang = ved.Language;
                brItem.OrgID = vItem.ID;
                brItem.Name = DataSource.BranchDescription.OrganizationName;
                brItem.Addr.Assign(DataSource.BranchDescription.Address);
                brItem.KPP = DataSource.BranchDescription.KPP;
                brItem.ITN.Assign(DataSource.BranchDescription.ITN);
                brItem.BIN = DataSource.BranchDescription.BIN;
                brItem.NameLang = DataSource.BranchDescription.NameLang;
                brItem.ITN.CountryProgram = CountryProgram.Kz;

                brDictionary.FullList.Add(brItem);
                brDictionary.OriginalList.Add(brItem);
                brDictionary.List.Add(brItem);

                brItem.Save();
            }

            // Opens the participants dictionary positioned on the new record, with the carrier as
            // its target.
            ved.Exec(DataSource, vItem);


        }

        /// <summary>
        /// Russian version of bAddVedKz_Click. The INN must be exactly 10 or 12 characters long, so
        /// 11 fails, and it must be unique. The name must be unique as well. The record is flagged
        /// IsRussian, added to List only and given the Russian program, and no BIN is copied.
        /// </summary>
        private void bAddVedRu_Click(object sender, RoutedEventArgs e)
        {
            if(DataSource.OrganizationName == null || DataSource.OrganizationName.Trim() == "")
            {
                MessageBox.Show("Наименование не заполнено!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if(DataSource.ITN.RuIIN == null || DataSource.ITN.RuIIN.Trim() == "")
            {
                MessageBox.Show("ИНН не заполнен!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if(DataSource.ITN.RuIIN.Length != 10 && DataSource.ITN.RuIIN.Length != 12)
            {
                MessageBox.Show("ИНН не валидный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            var ved = (sprParticipantsVED)Dictionarys.GetDictionary(20);
            foreach(sprParticipantsVEDRec item in ved.List)
            {
                // Plain string equality. A stored record with a null RuIIN never matches, because
                // the carrier's value is non-blank at this point.
                if(item.ITN.RuIIN == DataSource.ITN.RuIIN)
                {
                    MessageBox.Show("ИНН не уникальный!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            foreach(sprParticipantsVEDRec item in ved.List)
            {
                if(item.Name == DataSource.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // BeginRussian and EndRussian bracket the whole insert. The finally block makes
            // EndRussian run even when Save or Exec throws.
            ved.BeginRussian();
            try
            {
                var vItem = new sprParticipantsVEDRec();
                vItem.NameLang = 570;
                vItem.Name = DataSource.OrganizationName;
                vItem.KrName = DataSource.ShortName;
                vItem.IdentityCard.Assign(DataSource.IdentityCard);
                vItem.OKPO = DataSource.OKPO;
                var v = Dictionarys.GetDictionary(26).Find("ISO6391", DataSource.NameLang);
                if(v == null)
                    vItem.NameLang = 0;
                else
                    vItem.NameLang = ((sprLanguageRec)v).ID;
                vItem.Address.Assign(DataSource.Address);
                vItem.ITN.Assign(DataSource.ITN);
                vItem.IsFiz = !DataSource.IsOrganization;
                vItem.IsRussian = true;
                ved.List.Add(vItem);
                vItem.ITN.CountryProgram = CountryProgram.Ru;
                vItem.Save();

                if(DataSource.BranchDescription.OrganizationName != null && DataSource.BranchDescription.OrganizationName.Trim() != "")
                {
                    var brDictionary = (sprFilials)Dictionarys.GetDictionary(21);

                    var brItem = new sprFilialRec();
                    brItem.Lang = ved.Language;
                    brItem.OrgID = vItem.ID;
                    brItem.Name = DataSource.BranchDescription.OrganizationName;
                    brItem.Addr.Assign(DataSource.BranchDescription.Address);
                    brItem.KPP = DataSource.BranchDescription.KPP;
                    brItem.ITN.Assign(DataSource.BranchDescription.ITN);

                    brItem.NameLang = DataSource.BranchDescription.NameLang;
                    brItem.ITN.CountryProgram = CountryProgram.Ru;

                    brDictionary.FullList.Add(brItem);
                    brDictionary.OriginalList.Add(brItem);
                    brDictionary.List.Add(brItem);

                    brItem.Save();
                }

                ved.Exec(DataSource, vItem);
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

        private void rbOrgBl_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }

        /// <summary>
        /// Like rbFizRu_Checked, this reads the organization button of its pair, so both Bl radio
        /// buttons set IsOrganization the same way.
        /// </summary>
        private void rbFizBl_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.IsOrganization = rbOrgBl.IsChecked == true;
            RedrawBl();
        }
        /// <summary>
        /// Opens the participants lookup by simulating a click on the RNN link inside eITN1.
        /// </summary>
        private void Hyperlink_OnClick_openSprVED(object sender, RoutedEventArgs e)
        {
            eITN1.linkRNN.DoClick();
        }
    }
}
