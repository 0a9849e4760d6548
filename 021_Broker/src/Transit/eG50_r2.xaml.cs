/*
 * Edits the carrier part of a G50_r2 record. It binds the record's first CarrierDetails entry to
 * two parallel sets of editors, the plain ones and the ones prefixed "In", which sit on two tabs
 * of TabControl. It keeps four organization/individual radio buttons in step with the carrier's
 * IsOrganization flag and manages the grid of representative rows. It can also push the carrier
 * into the dictionaries fetched as 20 and 19. SetDataSource must run before any handler, because
 * every handler reads _currentCarrier. Programmatic changes to the radio buttons and tabs are
 * wrapped in DisableEvents/EnableEvents so they do not feed back into the handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using BrokerDataClasses.Transit;
using Sector.Core;
using BrokerDataClasses;
using System.ComponentModel;
using System.Windows.Input;
using BaseDict;
using DevExpress.Xpf.Core;
using BrokerDataClasses.Spr;


namespace Broker.Transit
{
    public partial class eG50_r2 : UserControl
    {
        /// <summary>
        /// Whole record; kept so the unload handler can detach from every carrier and call
        /// ClearEmpty.
        /// </summary>
        private G50_r2 _data;
        /// <summary>
        /// After SetDataSource this is always CarrierDetails[0]; all bindings, radio logic and grid
        /// actions work on it alone.
        /// </summary>
        private CarrierDetailsType _currentCarrier;

        public eG50_r2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the eRNN part of the eITN editor to callers as this control's default element.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return eITN.eRNN;
            }
        }

        public void SetDataSource(G50_r2 data)
        {
            _data = data;
            // Guarantees index 0 exists; the blank carrier is added to the record itself, not just
            // shown.
            if (data.CarrierDetails.Count == 0)
            {
                CarrierDetailsType c = new CarrierDetailsType(data.MainObject);
                data.CarrierDetails.Add(c);
            }
            _currentCarrier = data.CarrierDetails[0];
            // Radio buttons and identity-card visibility are set from the carrier before the tab
            // is restored.
            InitOrganizationRadioButtons();

            // This runs after InitOrganizationRadioButtons re-attached the handlers, so a change
            // here reaches TabControl_SelectionChanged, which writes the same index back into Tab.
            TabControl.SelectedIndex = _currentCarrier.Tab;

            eIdentityCard.ShowCountryCode();
            eInIdentityCard.ShowCountryCode();

            // Both editor sets bind two-way to the same carrier properties, so a value typed on
            // one tab appears on the other.
            eOrganizationName.SetBinding(BaseEdit.EditValueProperty, new Binding("OrganizationName") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            eITN.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, new Binding("ITN") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            eITN.SetView(CountryProgram.Kazakhstan);
            eAddress.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, new Binding("Address") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            eIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, new Binding("IdentityCard") { Source = _currentCarrier, Mode = BindingMode.TwoWay });

            eInOrganizationName.SetBinding(BaseEdit.EditValueProperty, new Binding("OrganizationName") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            eInITN.SetBinding(Broker.CommonControls.eITN.DataSourceProperty, new Binding("ITN") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            eInITN.SetView(CountryProgram.Kazakhstan);
            eInITN.RnnAsLink = false;
            eInAddress.SetBinding(Broker.CommonControls.eAddress.DataSourceProperty, new Binding("Address") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            eInIdentityCard.SetBinding(Broker.CommonControls.eIdentityCard.DataSourceProperty, new Binding("IdentityCard") { Source = _currentCarrier, Mode = BindingMode.TwoWay });
            // Links the ITN object back to its carrier and marks it as filled for a carrier.
            _currentCarrier.ITN.ParentFillType = FillDecl.Carrier;
            _currentCarrier.ITN.ParentObject = _currentCarrier;

            // The grid shows the live collection, so Add/Remove/Clear below update it directly.
            grid.ItemsSource = _currentCarrier.CarrierRepresentativeDetails;
            // An empty collection gets one blank row so the grid always has a row to focus and
            // edit.
            if (_currentCarrier.CarrierRepresentativeDetails.Count == 0)
            {
                CarrierRepresentativeDetailsType c = new CarrierRepresentativeDetailsType(_currentCarrier.MainObject);
                _currentCarrier.CarrierRepresentativeDetails.Add(c);
            }

            // Focuses the last row; with three rows this is index 2.
            view.FocusedRow = _currentCarrier.CarrierRepresentativeDetails[_currentCarrier.CarrierRepresentativeDetails.Count - 1];
            _currentCarrier.PropertyChanged += new PropertyChangedEventHandler(Carrier_PropertyChanged);//Для того чтобы события не возникали при добавлении биндинга
        }

        /// <summary>
        /// Sets all four buttons from IsOrganization with their handlers detached, so these
        /// assignments do not run RbOrg_Checked and its passport prompt.
        /// </summary>
        private void InitOrganizationRadioButtons()
        {
            DisableEvents();
            rbOrg.IsChecked = _currentCarrier.IsOrganization;
            rbFiz.IsChecked = !_currentCarrier.IsOrganization;
            rbInOrg.IsChecked = _currentCarrier.IsOrganization;
            rbInFiz.IsChecked = !_currentCarrier.IsOrganization;

            Redraw();
            EnableEvents();
        }

        /// <summary>
        /// Re-syncs the buttons when IsOrganization is changed through the carrier object rather
        /// than through the buttons.
        /// </summary>
        private void Carrier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOrganization")
            {
                InitOrganizationRadioButtons();
            }
        }

        /// <summary>
        /// Expects Tag to hold a LayerManager and hands it this control's ZIndex to leave the
        /// current layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// On Enter, the sender's binding is refreshed first so the typed value reaches the source
        /// before focus moves to the next element.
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
        /// Handlers are removed from every carrier; removing one that was never attached is a no-op
        /// in C#, so carriers other than the first are harmless here.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (CarrierDetailsType c in _data.CarrierDetails)
            {
                c.PropertyChanged -= new PropertyChangedEventHandler(Carrier_PropertyChanged);
            }

            _data.ClearEmpty();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // The path is the application path plus a relative folder; a missing file raises an
            // exception instead of starting a process.
            string fileName = FileUtils.GetPath() + @"Instructions\TD.docx";
            if (!System.IO.File.Exists(fileName))
            {
                throw new Exception(string.Format("Не найден файл \"{0}\".", fileName));
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fileName));
        }

        /// <summary>
        /// Adds the carrier to the dictionary fetched as 20. The name and BIN must be filled, the
        /// BIN must have at least 12 characters (11 is rejected), and neither the BIN nor the name
        /// may already be in the list; any failure shows a warning and adds nothing.
        /// </summary>
        private void bAddVedKz_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_currentCarrier.OrganizationName))
            {
                MessageBox.Show("Наименование не заполнено.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (string.IsNullOrWhiteSpace(_currentCarrier.ITN.BIN))
            {
                MessageBox.Show("БИН\\ИИН не заполнен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (_currentCarrier.ITN.BIN.Length < 12)
            {
                MessageBox.Show("БИН\\ИИН не валидный.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            var dict = AppData.Dictionarys.GetDictionary(20) as sprParticipantsVED;
            foreach (sprParticipantsVEDRec rec in dict.List)
            {
                // Records with a null BIN are skipped in the duplicate check.
                if (rec.ITN.BIN != null && rec.ITN.BIN == _currentCarrier.ITN.BIN)
                {
                    MessageBox.Show("Такая запись в справочнике УВЭД существует. (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            // Duplicate names are checked only after no BIN matched, so a BIN clash is reported
            // first.
            foreach (sprParticipantsVEDRec rec in dict.List)
            {
                if (rec.Name == _currentCarrier.OrganizationName)
                {
                    MessageBox.Show("Наименование организации не уникальное.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            var newRec = new sprParticipantsVEDRec();
            newRec.NameLang = 570;
            newRec.Name = _currentCarrier.OrganizationName;
            newRec.IdentityCard.Assign(_currentCarrier.IdentityCard);
            newRec.BIN = _currentCarrier.BIN;
            newRec.OKPO = _currentCarrier.OKPO;
            // The language is looked up by its ISO6391 field against the carrier's NameLang; with
            // no match the record gets 0, otherwise the found language's ID.
            var nameLang = AppData.Dictionarys.GetDictionary(26).Find("ISO6391", _currentCarrier.NameLang);
            if (nameLang == null)
                newRec.NameLang = 0;
            else
                newRec.NameLang = (nameLang as BrokerDataClasses.Spr.sprLanguageRec).ID;
            newRec.Address.Assign(_currentCarrier.Address);
            newRec.ITN.Assign(_currentCarrier.ITN);
            newRec.IsFiz = !_currentCarrier.IsOrganization;
            newRec.IsRussian = false;
            // The record goes into both OriginalList and List before Save; Exec then receives the
            // carrier together with the new record.
            dict.OriginalList.Add(newRec);
            dict.List.Add(newRec);
            newRec.ITN.CountryProgram = CountryProgram.Kazakhstan;
            newRec.Save();
            dict.Exec(_currentCarrier, newRec);
        }

        /// <summary>
        /// All four buttons share one handler. EnableEvents and DisableEvents must be called in
        /// pairs, or a button ends up with two subscriptions.
        /// </summary>
        private void EnableEvents()
        {
            rbOrg.Checked += new RoutedEventHandler(RbOrg_Checked);
            rbFiz.Checked += new RoutedEventHandler(RbOrg_Checked);
            rbInOrg.Checked += new RoutedEventHandler(RbOrg_Checked);
            rbInFiz.Checked += new RoutedEventHandler(RbOrg_Checked);
            TabControl.SelectionChanged += new TabControlSelectionChangedEventHandler(TabControl_SelectionChanged);
        }

        private void DisableEvents()
        {
            rbOrg.Checked -= new RoutedEventHandler(RbOrg_Checked);
            rbFiz.Checked -= new RoutedEventHandler(RbOrg_Checked);
            rbInOrg.Checked -= new RoutedEventHandler(RbOrg_Checked);
            rbInFiz.Checked -= new RoutedEventHandler(RbOrg_Checked);
            TabControl.SelectionChanged -= new TabControlSelectionChangedEventHandler(TabControl_SelectionChanged);
        }

        /// <summary>
        /// IsOrganization is read from the pair on the selected tab: index 0 uses rbOrg, index 1
        /// uses rbInOrg, and any other index gives false. For example, tab 1 with rbInOrg checked
        /// gives true.
        /// </summary>
        private void RbOrg_Checked(object sender, RoutedEventArgs e)
        {
            DisableEvents();
            _currentCarrier.IsOrganization = TabControl.SelectedIndex == 0 && rbOrg.IsChecked == true ||
                TabControl.SelectedIndex == 1 && rbInOrg.IsChecked == true;

            // Switching to an organization while passport data exists asks for confirmation: Yes
            // clears the identity card, No reverts the carrier to an individual.
            if (_currentCarrier.IsOrganization && !_currentCarrier.IdentityCard.IsEmpty())
            {
                if (MessageBox.Show("Вы действительно хотите удалить паспортные данные?", "Внимание", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    _currentCarrier.IdentityCard.Clear();
                }
                else
                {
                    _currentCarrier.IsOrganization = false;
                }
            }
            // Mirrors the final value into both pairs so the two tabs never disagree.
            rbOrg.IsChecked = _currentCarrier.IsOrganization;
            rbFiz.IsChecked = !_currentCarrier.IsOrganization;
            rbInOrg.IsChecked = _currentCarrier.IsOrganization;
            rbInFiz.IsChecked = !_currentCarrier.IsOrganization;

            Redraw();
            EnableEvents();

        }

        /// <summary>
        /// Identity-card editors are collapsed for organizations and shown for individuals, on both
        /// tabs.
        /// </summary>
        private void Redraw()
        {
            eIdentityCard.Visibility = _currentCarrier.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
            eInIdentityCard.Visibility = _currentCarrier.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Stores the tab index on the carrier so SetDataSource reopens the same tab.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            DisableEvents();
            _currentCarrier.Tab = TabControl.SelectedIndex;
            EnableEvents();
        }

        private void linkInFIO_Click(object sender, RoutedEventArgs e)
        {
            // Opens the dictionary fetched as 19 for the carrier, with no record passed.
            var dict = AppData.Dictionarys.GetDictionary(19);
            dict.Exec(_currentCarrier, null);
        }

        /// <summary>
        /// Saves the carrier into the dictionary fetched as 19. The name must be filled. A record
        /// with the same Name in List lends its ID and Lang, and the new record replaces it in List
        /// at the same position; otherwise the new record is appended to both OriginalList and
        /// List. Save runs before either list is touched.
        /// </summary>
        private void bAddInVed_Click(object sender, RoutedEventArgs e)
        {
            var dict = AppData.Dictionarys.GetDictionary(19) as sprForeignPersons;
            if (string.IsNullOrWhiteSpace(_currentCarrier.OrganizationName))
            {
                DXMessageBox.Show("Не заполненно поле организация.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            sprForeignPersonsRec rec = new sprForeignPersonsRec();
            rec.Assign(_currentCarrier);

            int pos = -1;

            // The loop stops at the first name match, so later duplicates are left alone.
            for (int i = 0; i < dict.List.Count; i++)
            {
                sprForeignPersonsRec forRec = (sprForeignPersonsRec)dict.List[i];
                if (forRec.Name == rec.Name)
                {
                    rec.ID = forRec.ID;
                    rec.Lang = forRec.Lang;
                    pos = i;
                    break;
                }
            }

            rec.Save();

            if (pos > -1)
            {
                dict.List[pos] = rec;
            }
            else
            {
                dict.OriginalList.Add(rec);
                dict.List.Add(rec);
            }
        }

        /// <summary>
        /// Appends a blank row, focuses it in the grid and moves keyboard focus to eLastName within
        /// this control's focus scope.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            CarrierRepresentativeDetailsType newRec = new CarrierRepresentativeDetailsType(_currentCarrier.MainObject);
            _currentCarrier.CarrierRepresentativeDetails.Add(newRec);
            view.FocusedRow = newRec;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eLastName);
        }

        /// <summary>
        /// Deletes only the focused row after confirmation. Deleting the only row leaves the
        /// collection empty.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            CarrierRepresentativeDetailsType focusRow = grid.GetFocusedRow() as CarrierRepresentativeDetailsType;
            if (focusRow == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult mr = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (mr == MessageBoxResult.Yes)
            {
                _currentCarrier.CarrierRepresentativeDetails.Remove(focusRow);
            }
        }

        /// <summary>
        /// Unlike single delete, this leaves exactly one blank, focused row after confirmation.
        /// Nothing happens when the collection is already empty.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            CarrierRepresentativeDetailsType focusRow = grid.GetFocusedRow() as CarrierRepresentativeDetailsType;
            if (_currentCarrier.CarrierRepresentativeDetails.Count > 0)
            {
                MessageBoxResult mr = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mr == MessageBoxResult.Yes)
                {
                    _currentCarrier.CarrierRepresentativeDetails.Clear();
                    _currentCarrier.CarrierRepresentativeDetails.Add(new CarrierRepresentativeDetailsType(_currentCarrier.MainObject));
                    view.FocusedRow = _currentCarrier.CarrierRepresentativeDetails[0];
                }
            }
        }

        /// <summary>
        /// Fills the unbound NumRow column with a 1-based number taken from the row handle rather
        /// than the list position, so row handle 0 is shown as 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
    }
}
