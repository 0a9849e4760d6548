/*
 * Edits a transit G8 record on two tabs. The controls on both tabs are bound two-way to the same
 * record properties (OrganizationName, ITN, Address, IdentityCard), so an edit on either tab shows
 * on the other. SetDataSource must run first: it stores the record in _data, which every handler
 * reads, syncs the rbOrg/rbFiz radio buttons and the tab, and subscribes to the record's
 * PropertyChanged until the control unloads. The radio buttons and the tab switch write
 * IsOrganization and Tab back to the record. They are wrapped in DisableEvents/EnableEvents so
 * that changes made from code don't re-enter the handlers. Two buttons copy the record into the
 * dictionaries returned by GetDictionary(20) and GetDictionary(19) after checking for duplicates.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

using BrokerDataClasses;
using BrokerDataClasses.Transit;
using G8 = BrokerDataClasses.Transit.G8;
using BrokerDataClasses.Spr;

namespace Broker.Transit
{
    public partial class eG8_r2 : UserControl
    {
        /// <summary>
        /// Record being edited; it is null until SetDataSource runs, and every handler below
        /// dereferences it.
        /// </summary>
        private G8 _data;

        public eG8_r2()
        {
            InitializeComponent();
        }

        public UIElement DefaultElement
        {
            get { return eITN.eRNN; }
        }
        
        public void SetDataSource(G8 data)
        {
            _data = data;

            // This runs before the tab is restored and ends with EnableEvents, so setting
            // SelectedIndex next fires TabControl_SelectionChanged, which only writes the same
            // index back to Tab.
            InitOrganizationRadioButtons();
            TabControl.SelectedIndex = data.Tab;

            eIdentityCard.ShowCountryCode();
            eInIdentityCard.ShowCountryCode();
            
            eOrganizationName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding() { Source = data, Path = new PropertyPath("OrganizationName"), Mode = BindingMode.TwoWay });
            eITN.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, new Binding() { Source = data, Path = new PropertyPath("ITN"), Mode = BindingMode.TwoWay });
            
            eITN.SetView(CountryProgram.Kazakhstan);
            eAddress.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, new Binding() { Source = data, Path = new PropertyPath("Address"), Mode = BindingMode.TwoWay });
            eIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, new Binding() { Source = data, Path = new PropertyPath("IdentityCard"), Mode = BindingMode.TwoWay });

                
            // The second tab binds to the same properties as the first, so both tabs always show
            // one shared set of values.
            eInOrganizationName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding() { Source = data, Path = new PropertyPath("OrganizationName"), Mode = BindingMode.TwoWay });
            eInITN.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, new Binding() { Source = data, Path = new PropertyPath("ITN"), Mode = BindingMode.TwoWay });
            
            eInITN.SetView(CountryProgram.Kazakhstan);
            eInITN.RnnAsLink = false;
            eInAddress.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, new Binding() { Source = data, Path = new PropertyPath("Address"), Mode = BindingMode.TwoWay });
            eInIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, new Binding() { Source = data, Path = new PropertyPath("IdentityCard"), Mode = BindingMode.TwoWay });
            
            data.ITN.ParentFillType = FillDecl.Transit;
            data.ITN.ParentObject = data;

            // Removed again in UserControl_Unloaded; the new delegate there matches this one
            // because delegates compare by target and method.
            _data.PropertyChanged += new PropertyChangedEventHandler(Data_PropertyChanged);
        }

        private void InitOrganizationRadioButtons()
        {
            // Handlers are detached while the radio buttons are set from the record; otherwise
            // RbOrg_Checked would run, write IsOrganization back and possibly show its
            // identity-card prompt.
            DisableEvents();
            rbOrg.IsChecked = _data.IsOrganization;
            rbFiz.IsChecked = !_data.IsOrganization;
            rbInOrg.IsChecked = _data.IsOrganization;
            rbInFiz.IsChecked = !_data.IsOrganization;
            Redraw();
            EnableEvents();
        }

        void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to an IsOrganization change from any source, keeping all four radio buttons
            // and the identity-card visibility in step with the record.
            if (e.PropertyName == "IsOrganization")
            {
                InitOrganizationRadioButtons();
            }
        }
        
        /// <summary>
        /// Tag must hold a LayerManager; otherwise the cast yields null and the call throws.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
        	(this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Pushes the sender's binding to the record before focus leaves, so Enter commits
                // the value and then moves to the next element in tab order.
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches from the record so it no longer calls back into this unloaded control, then
            // calls ReCalcStringValue on the finished edit.
            _data.PropertyChanged -= new PropertyChangedEventHandler(Data_PropertyChanged);
            _data.ReCalcStringValue();
        }
        
        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            string file = Core.FileUtils.GetPath() + @"Instructions\TD.docx";
            // A missing file raises an exception rather than showing a message box; otherwise the
            // document is handed to Process.Start.
            if (!File.Exists(file))
            {
                throw new Exception(string.Format("Не найден файл \"{0}\".", file));
            }
            Process.Start(new ProcessStartInfo(file));
        }

        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure with a warning; nothing is
            // added unless the name, a BIN of at least 12 characters and both uniqueness checks
            // all pass.
            if (string.IsNullOrWhiteSpace(_data.OrganizationName))
            {
                MessageBox.Show("Наименование не заполнено.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(_data.ITN.BIN))
            {
                MessageBox.Show("БИН\\ИИН не заполнен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Only a lower bound is checked: "12345" (length 5) is rejected, while 12 or more
            // characters pass.
            if (_data.ITN.BIN.Length < 12)
            {
                MessageBox.Show("БИН\\ИИН не валидный.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The cast shows that dictionary 20 holds sprParticipantsVED entries.
            sprParticipantsVED dic = (sprParticipantsVED)BrokerDataClasses.AppData.Dictionarys.GetDictionary(20);

            // BIN duplicates are checked before name duplicates, so a record matching on both
            // reports the BIN message; entries with a null BIN never match.
            foreach (sprParticipantsVEDRec item in dic.List)
            {
                if (item.ITN.BIN != null && item.ITN.BIN == _data.ITN.BIN)
                {
                    MessageBox.Show("Такая запись в справочнике УВЭД существует. (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            foreach (sprParticipantsVEDRec item in dic.List)
            {
                // Names are compared with ==, which is an exact, case-sensitive ordinal match.
                if (item.Name == _data.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            sprParticipantsVEDRec _item = new sprParticipantsVEDRec();
            _item.NameLang = 570;
            _item.Name = _data.OrganizationName;
            _item.IdentityCard.Assign(_data.IdentityCard);
            _item.BIN = _data.BIN;
            _item.OKPO = _data.OKPO;

            // Looks up _data.NameLang in the ISO6391 field of dictionary 26; with no match
            // NameLang becomes 0, otherwise it becomes the ID of the found sprLanguageRec.
            var spr = AppData.Dictionarys.GetDictionary(26).Find("ISO6391", _data.NameLang);
            if (spr == null)
            {
                _item.NameLang = 0;
            }
            else
            {
                _item.NameLang = ((sprLanguageRec)spr).ID;
            }
            _item.Address.Assign(_data.Address);
            _item.ITN.Assign(_data.ITN);
            _item.IsFiz = !_data.IsOrganization;
            _item.IsRussian = false;
            // The new record goes into both OriginalList and List before it is saved and handed,
            // together with _data, to the dictionary's Exec.
            dic.OriginalList.Add(_item);
            dic.List.Add(_item);

            _item.ITN.CountryProgram = CountryProgram.Kazakhstan;
            _item.Save();
            dic.Exec(_data, _item);
        }
        #region Переключатель 'Организация\Физ. лицо'

        /// <summary>
        /// Each EnableEvents must follow a DisableEvents; two calls in a row would attach every
        /// handler twice and run it twice per event.
        /// </summary>
        private void EnableEvents()
        {
            rbOrg.Checked += new RoutedEventHandler(RbOrg_Checked);
            rbFiz.Checked += new RoutedEventHandler(RbOrg_Checked);
            rbInOrg.Checked += new RoutedEventHandler(RbOrg_Checked);
            rbInFiz.Checked += new RoutedEventHandler(RbOrg_Checked);
            TabControl.SelectionChanged += new DevExpress.Xpf.Core.TabControlSelectionChangedEventHandler(TabControl_SelectionChanged);
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so the first call, made before any
        /// EnableEvents, has no effect.
        /// </summary>
        private void DisableEvents()
        {
            rbOrg.Checked -= new RoutedEventHandler(RbOrg_Checked);
            rbFiz.Checked -= new RoutedEventHandler(RbOrg_Checked);
            rbInOrg.Checked -= new RoutedEventHandler(RbOrg_Checked);
            rbInFiz.Checked -= new RoutedEventHandler(RbOrg_Checked);
            TabControl.SelectionChanged -= new DevExpress.Xpf.Core.TabControlSelectionChangedEventHandler(TabControl_SelectionChanged);
        }

        private void RbOrg_Checked(object sender, RoutedEventArgs e)
        {
            DisableEvents();
            // Only the selected tab's pair decides: on tab 1 with rbInOrg checked the result is
            // true whatever rbOrg says, and any tab index other than 0 or 1 gives false.
            _data.IsOrganization = (TabControl.SelectedIndex == 0 && rbOrg.IsChecked == true) || (TabControl.SelectedIndex == 1 && rbInOrg.IsChecked == true);
            // Switching to an organization while identity-card data exists asks first: Yes clears
            // the card, and No reverts IsOrganization to false.
            if (_data.IsOrganization && !_data.IdentityCard.IsEmpty())
            {
                if (MessageBox.Show("Вы действительно хотите удалить паспортные данные?", "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    _data.IdentityCard.Clear();
                }
                else
                {
                    _data.IsOrganization = false;
                }
            }

            // All four buttons are reset from the result, which also undoes the user's click when
            // No was chosen.
            rbOrg.IsChecked = _data.IsOrganization;
            rbFiz.IsChecked = !_data.IsOrganization;
            rbInOrg.IsChecked = _data.IsOrganization;
            rbInFiz.IsChecked = !_data.IsOrganization;
            Redraw();
            EnableEvents();
        }

        #endregion

        private void Redraw()
        {
            // Both tabs' identity-card editors are hidden while IsOrganization is true and shown
            // otherwise.
            eIdentityCard.Visibility = eInIdentityCard.Visibility = _data.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
        }
        #region Переключатель вкладок
        private void TabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            DisableEvents();
            // Stores the open tab in the record so SetDataSource can reopen it later.
            _data.Tab = TabControl.SelectedIndex;
            EnableEvents();
        }

        #endregion

        private void linkInFIO_Click(object sender, RoutedEventArgs e)
        {
            // Opens dictionary 19 through Exec with no record passed.
            var dic = BrokerDataClasses.AppData.Dictionarys.GetDictionary(19);
            dic.Exec(_data, null);
        }

        private void bAddInVed_Click(object sender, RoutedEventArgs e)
        {
            // The cast shows dictionary 19 holds sprForeignPersons entries; unlike
            // bAddVedKz_Click, only a non-blank OrganizationName is required here.
            sprForeignPersons dic = (sprForeignPersons)BrokerDataClasses.AppData.Dictionarys.GetDictionary(19);

            if (string.IsNullOrWhiteSpace(_data.OrganizationName))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Не заполненно поле организация.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sprForeignPersonsRec newrec = new sprForeignPersonsRec();
            newrec.Assign(_data);

            // Index of the first entry whose Name equals the new record's; -1 means none was
            // found.
            int idsame = -1;
            for (int i = 0; i < dic.List.Count; i++)
            {
                sprForeignPersonsRec dicrec = (sprForeignPersonsRec)dic.List[i];
                if (dicrec.Name == newrec.Name)
                {
                    // A match keeps that entry's ID and Lang, and the saved record later takes its
                    // place in List instead of becoming a second entry.
                    newrec.ID = dicrec.ID;
                    newrec.Lang = dicrec.Lang;
                    idsame = i;
                    break;
                }
            }

            newrec.Save();
            // A match replaces the entry in List only; a new name is appended to both OriginalList
            // and List.
            if (idsame > -1)
            {
                dic.List[idsame] = newrec;
            }
            else
            {

                dic.OriginalList.Add(newrec);
                dic.List.Add(newrec);
            }
        }
    }
}
