/*
 * A WPF user control edits one G14 party record on two tabs whose editors (plain and
 * "In"-prefixed) bind two-way to the same properties, so both tabs always show one set of values.
 * SetDataSource must run before any handler: it stores the record, syncs the radio buttons, binds
 * the editors, fills the carrier document code list and subscribes to PropertyChanged. Unloaded
 * undoes the subscription and calls ReCalcStringValue. The radio buttons and the tab control share
 * handlers that are detached while their state is written, so the code's own changes do not
 * re-enter them. Two buttons copy the record into dictionaries 20 and 19 after their own checks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using Core;
using BrokerDataClasses.Transit;
using G14 = BrokerDataClasses.Transit.G14;
using System.Diagnostics;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Service;
using BaseDict;
using System.IO;
using DevExpress.Xpf.Core;

namespace Broker.Transit
{
    public partial class eG14_r2 : UserControl
    {
        /// <summary>
        /// Null until SetDataSource runs; every handler below dereferences it.
        /// </summary>
        private G14 _data;
        public eG14_r2()
        {
            InitializeComponent();
        }

        public UIElement DefaultElement { get { return eITN.eRNN; } }

        //Функция загрузки данных
        public void SetDataSource(G14 data)
        {
            _data = data;
            // Radio buttons are synced before the tab index is set. Events are attached again by
            // then, so setting SelectedIndex can fire TabControl_SelectionChanged, which writes
            // the same index back to data.Tab.
            InitOrganizationRadioButtons();
            TabControl.SelectedIndex = data.Tab;
            eIdentityCard.ShowCountryCode();
            eInIdentityCard.ShowCountryCode();
            eOrganizationName.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay });
            eITN.SetBinding(CommonControls.eITN.DataSourceProperty, new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay });
            eITN.SetView(CountryProgram.KZ);
            eAddress.SetBinding(CommonControls.eAddress.DataSourceProperty, new Binding("Address") { Source = data, Mode = BindingMode.TwoWay });
            eIdentityCard.SetBinding(CommonControls.eIdentityCard.DataSourceProperty, new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay });

            // The second tab's editors bind to the same properties as the first, so an edit on one
            // tab shows on the other.
            eInOrganizationName.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = data, Mode = BindingMode.TwoWay });
            eInITN.SetBinding(CommonControls.eITN.DataSourceProperty, new Binding("ITN") { Source = data, Mode = BindingMode.TwoWay });
            eInITN.SetView(CountryProgram.KZ);
            eInITN.RnnAsLink = false;
            eInAddress.SetBinding(CommonControls.eAddress.DataSourceProperty, new Binding("Address") { Source = data, Mode = BindingMode.TwoWay });
            eInIdentityCard.SetBinding(CommonControls.eIdentityCard.DataSourceProperty, new Binding("IdentityCard") { Source = data, Mode = BindingMode.TwoWay });

            // The ITN object receives a fill type and a back-reference to the record that owns it.
            data.ITN.ParentFillType = FillDecl.Transit;
            data.ITN.ParentObject = data;

            #region Код и номер перевозочного документа
            // The expander opens only when a carrier document code is already filled in.
            expander1.IsExpanded = !string.IsNullOrWhiteSpace(data.CarrierDocumentCode);
            // Dictionary 33 is requested for the document's date, so the list can differ by date.
            DateTime docDate = GTDService.GetDocumentDate(data); 
            sprDocumentCode spr = (sprDocumentCode)AppData.Dictionarys.GetDictionary(33, docDate);
            List<sprDocumentCodeRec> source = new List<sprDocumentCodeRec>();
            // A blank first entry lets the user clear the selection, which sets
            // CarrierDocumentCode to an empty string.
            source.Add(new sprDocumentCodeRec()
            {
                Code = "",
                Name = ""
            });
            // Only these two codes are offered from the dictionary.
            source.AddRange(spr.GetDocsByCodes(new string[] { "09011", "09044" }));
            eDocumentCode.ItemsSource = source;
            eDocumentCode.SetBinding(TextEdit.EditValueProperty,
                new Binding("CarrierDocumentCode")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                });
            eDocumentNumber.SetBinding(TextEdit.EditValueProperty,
                new Binding("CarrierDocumentNumber")
                {
                    Source = data,
                    Mode = BindingMode.TwoWay
                });
            #endregion

            // Each call to SetDataSource adds one handler, and Unloaded removes one.
            _data.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Data_PropertyChanged);
        }

        private void InitOrganizationRadioButtons()
        {
            // Handlers are detached so that setting IsChecked here does not run RbOrg_Checked and
            // its passport prompt.
            DisableEvents();
            rbOrg.IsChecked = _data.IsOrganization;
            rbFiz.IsChecked = !_data.IsOrganization;
            rbInOrg.IsChecked = _data.IsOrganization;
            rbInFiz.IsChecked = !_data.IsOrganization;
            Redraw();
            EnableEvents();
        }

        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsOrganization needs manual syncing; the other properties reach the editors
            // through the bindings.
            if (e.PropertyName == "IsOrganization")
                InitOrganizationRadioButtons();
        }

        //Событие закрытия
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ((LayerManager)Tag).BackLayer(Panel.GetZIndex(this));
        }

        //Событие нажатия клавиши Enter в контролах (переход по Tab)
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // The sender's binding is refreshed before focus moves, so the value typed before
                // Enter is handled first.
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in SetDataSource.
            _data.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Data_PropertyChanged);
            // Recalculation runs after the handler is removed, so changes it causes do not reach
            // Data_PropertyChanged.
            _data.ReCalcStringValue();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // The folder from FileUtils.GetPath is joined directly, with no separator inserted.
            string path = FileUtils.GetPath() + @"Instructions\TD.docx";
            // A missing file raises an exception instead of showing a message box.
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));
            System.Diagnostics.Process.Start(path);
        }


        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order (name, BIN present, BIN length), and the first failure shows a
            // warning and stops. For example, an 11-character BIN passes the second check and
            // fails the third.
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
            // Only a minimum of 12 characters is enforced; a longer BIN passes.
            if(_data.ITN.BIN.Length < 12)
            {
                MessageBox.Show("БИН\\ИИН не валидный.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            sprParticipantsVED spr = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(20);
            // Entries whose BIN is null are skipped, so they never count as duplicates.
            foreach (sprParticipantsVEDRec rr in spr.List)
                if ((rr.ITN.BIN != null) && (rr.ITN.BIN == _data.ITN.BIN) )
                {
                    MessageBox.Show("Такая запись в справочнике УВЭД существует. (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);                    
                    return;
                }

            // Names are compared with exact, case-sensitive string equality.
            foreach (sprParticipantsVEDRec rr in spr.List)
                if (rr.Name == _data.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

            sprParticipantsVEDRec rec = new sprParticipantsVEDRec();
            rec.NameLang = (int)eLang.RU;
            rec.Name = _data.OrganizationName;
            rec.IdentityCard.Assign(_data.IdentityCard);
            rec.BIN = _data.BIN;
            rec.OKPO = _data.OKPO;

            // Dictionary 26 is searched by its ISO6391 field for the record's NameLang. When
            // nothing matches, 0 is stored and the RU value set above is replaced.
            object lang = AppData.Dictionarys.GetDictionary(26).Find("ISO6391", _data.NameLang);
            if (lang == null)
                rec.NameLang = 0;
            else
                rec.NameLang = ((sprLanguageRec)lang).ID;


            rec.Address.Assign(_data.Address);
            rec.ITN.Assign(_data.ITN);
            rec.IsFiz = !this._data.IsOrganization;
            rec.IsRussian = false;
            // The new entry goes into both OriginalList and List before it is saved, and the
            // country program is set after it is added.
            spr.OriginalList.Add(rec);
            spr.List.Add(rec);
            rec.ITN.CountryProgram = CountryProgram.KZ;

            rec.Save();

            // The dictionary is then run with the record and the new entry.
            spr.Exec(_data, rec);
        }

        #region Организация - радиокнопки

        //Включение событий
        private void EnableEvents()
        {
            // All four radio buttons share one handler, which reads the state of whichever tab is
            // selected.
            rbOrg.Checked += RbOrg_Checked;
            rbFiz.Checked += RbOrg_Checked;
            rbInOrg.Checked += RbOrg_Checked;
            rbInFiz.Checked += RbOrg_Checked;
            TabControl.SelectionChanged += TabControl_SelectionChanged;
        }

        //Отключение событий
        private void DisableEvents()
        {
            rbOrg.Checked -= RbOrg_Checked;
            rbFiz.Checked -= RbOrg_Checked;
            rbInOrg.Checked -= RbOrg_Checked;
            rbInFiz.Checked -= RbOrg_Checked;
            TabControl.SelectionChanged -= TabControl_SelectionChanged;
        }

        private void RbOrg_Checked(object sender, RoutedEventArgs e)
        {
            DisableEvents();

            // Only the selected tab's pair decides the value. For example, on tab 1 with rbInOrg
            // checked the result is true, while on tab 0 with rbOrg unchecked it is false whatever
            // rbInOrg shows.
            _data.IsOrganization = ((TabControl.SelectedIndex == 0 && rbOrg.IsChecked == true) ||
                (TabControl.SelectedIndex == 1 && rbInOrg.IsChecked == true));
            // Switching to organization while passport data exists asks for confirmation. Yes
            // clears the passport; No reverts to an individual.
            if (_data.IsOrganization && !_data.IdentityCard.IsEmpty())
            {
                if (MessageBox.Show("Вы действительно хотите удалить паспортные данные?", "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    _data.IdentityCard.Clear();
                else
                    _data.IsOrganization = false;
            }
            // Both pairs are set from the final value so the two tabs agree, including after a
            // rejected prompt.
            rbOrg.IsChecked = _data.IsOrganization;
            rbFiz.IsChecked = !_data.IsOrganization;
            rbInOrg.IsChecked = _data.IsOrganization;
            rbInFiz.IsChecked = !_data.IsOrganization;
            Redraw();

            EnableEvents();
        }

        private void Redraw()
        {
            // Identity card editors are hidden on both tabs for organizations.
            eIdentityCard.Visibility = _data.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
            eInIdentityCard.Visibility = _data.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
        }


        #endregion

        #region Владелец груза - радиокнопки
        private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            DisableEvents();

            // The selected tab is stored on the record, and SetDataSource restores it next time.
            _data.Tab = TabControl.SelectedIndex;

            EnableEvents();
        }

        //Событие выбора справочника владельцев груза (ФЛ и ЮЛ)
        private void linkInFIO_Click(object sender, RoutedEventArgs e)
        {
            // Dictionary 19 is opened with the record and no selected entry.
            BaseDictionary spr = AppData.Dictionarys.GetDictionary(19);
            spr.Exec(_data, null);
        }
        #endregion

        private void bAddInVed_Click(object sender, RoutedEventArgs e)
        {
            sprForeignPersons spr = (sprForeignPersons)AppData.Dictionarys.GetDictionary(19);
            // Only the organization name is required here, unlike the checks in bAddVedKz_Click.
            if (String.IsNullOrWhiteSpace(_data.OrganizationName))
            {
                DXMessageBox.Show("Не заполненно поле организация.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            sprForeignPersonsRec rec = new sprForeignPersonsRec();
            // The new entry is filled from the record and then matched against existing entries by
            // exact name.
            rec.Assign(_data);
            int idx = -1;
            for (int i = 0; i < spr.List.Count; i++)
            {
                sprForeignPersonsRec r = (sprForeignPersonsRec)spr.List[i];
                if (r.Name == rec.Name)
                {
                    // On a name match, the existing ID and Lang are carried over before saving,
                    // and the loop stops at the first match.
                    rec.ID = r.ID;
                    rec.Lang = r.Lang;
                    idx = i;
                    break;
                }
            }
            rec.Save();
            // A match replaces the entry in List only. A new entry is appended to both
            // OriginalList and List.
            if (idx > -1)
                spr.List[idx] = rec;
            else
            {
                spr.OriginalList.Add(rec);
                spr.List.Add(rec);
            }
        }
    }
}
