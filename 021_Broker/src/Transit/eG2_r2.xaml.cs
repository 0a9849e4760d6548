/*
 * Edits a G2 participant on two tabs, a domestic and a foreign one. Each tab has its own name,
 * ITN, address and identity card editors, all bound two-way to the same G2 properties, so both
 * tabs show one record, and data.Tab stores the chosen tab. The organization and individual radio
 * pairs on both tabs mirror IsOrganization. DisableEvents and EnableEvents detach and reattach the
 * radio and tab handlers around every programmatic change so those handlers do not re-enter. The
 * control listens to the data's PropertyChanged until unload, and two buttons copy the participant
 * into the sprParticipantsVED and sprForeignPersons dictionaries.
 */
using Broker.CommonControls;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using G2 = BrokerDataClasses.Transit.G2;
using CommonControl;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.Transit
{
    /// <summary>
    /// Логика взаимодействия для eG2_r2.xaml
    /// </summary>
    public partial class eG2_r2 : UserControl
    {
		private G2 _data;

		public eG2_r2()
		{
			InitializeComponent();
		}

		public UIElement DefaultElement
		{
			// Initial focus goes to the eRNN part of the domestic ITN editor.
			get { return eITN.eRNN; }
		}

		public void SetDataSource(G2 data)
		{
			_data = data;

			// Runs first because it reattaches SelectionChanged. Setting SelectedIndex next may
			// then fire TabControl_SelectionChanged, which only writes the same index back to
			// data.Tab.
			InitOrganizationRadioButtons();

            TabControl.SelectedIndex = data.Tab;

			eIdentityCard.ShowCountryCode();
			eInIdentityCard.ShowCountryCode();

			eOrganizationName.SetBinding(TextEdit.EditValueProperty, new System.Windows.Data.Binding("OrganizationName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });
			eITN.SetBinding(eITN.DataSourceProperty, new System.Windows.Data.Binding("ITN") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });
			eITN.SetView(CountryProgram.ARTN);
			eAddress.SetBinding(eAddress.DataSourceProperty, new System.Windows.Data.Binding("Address") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });
			eIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, new System.Windows.Data.Binding("IdentityCard") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });

			eInOrganizationName.SetBinding(TextEdit.EditValueProperty, new System.Windows.Data.Binding("OrganizationName") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });
			eInITN.SetBinding(eITN.DataSourceProperty, new System.Windows.Data.Binding("ITN") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });
			eInITN.SetView(CountryProgram.ARTN);
			eInITN.RnnAsLink = false;
			eInAddress.SetBinding(eAddress.DataSourceProperty, new System.Windows.Data.Binding("Address") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });
			eInIdentityCard.SetBinding(eIdentityCard.DataSourceProperty, new System.Windows.Data.Binding("IdentityCard") { Source = data, Mode = System.Windows.Data.BindingMode.TwoWay });


			// Links the ITN object back to this G2 object with fill type Copy.
			_data.ITN.ParentFillType = FillDecl.Copy;
			_data.ITN.ParentObject = data;

			// Removed again in UserControl_Unloaded.
			_data.PropertyChanged += Data_PropertyChanged;
		}


		/// <summary>
		/// Sets both radio pairs from IsOrganization with the handlers detached, so RbOrg_Checked
		/// does not fire and write the value back, then shows or hides the identity cards.
		/// </summary>
		private void InitOrganizationRadioButtons()
		{
			DisableEvents();
			rbOrg.IsChecked = _data.IsOrganization;
			rbFiz.IsChecked = !_data.IsOrganization;

			rbInOrg.IsChecked = _data.IsOrganization;
			rbInFiz.IsChecked = !_data.IsOrganization;

			Redraw();
			EnableEvents();
		}

		private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes to IsOrganization made outside the radios are reflected in both pairs.
			if (e.PropertyName == nameof(_data.IsOrganization))
			{
				InitOrganizationRadioButtons();
			}
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				(Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			_data.PropertyChanged -= Data_PropertyChanged;
			_data.ReCalcStringValue();
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			string filePath = Core.FileUtils.GetPath() + @"Instructions\TD.docx";
			if (!System.IO.File.Exists(filePath))
			{
				throw new Exception(string.Format("Не найден файл \"{0}\".", filePath));
			}
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath));
		}

		private void bAddVedKz_Click(object sender, RoutedEventArgs e)
		{
			// The checks run in order (name, BIN present, BIN length), and the first failure shows
			// a warning and stops.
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

			// A BIN shorter than 12 characters, e.g. 11 digits, is rejected; longer values are not
			// checked here.
			if (_data.ITN.BIN.Length < 12)
			{
				MessageBox.Show("БИН\\ИИН не валидный.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// The BIN is checked for duplicates before the name. Both checks scan dict.List and
			// stop at the first match.
			var dict = (sprParticipantsVED)AppData.Dictionarys.GetDictionary(SprCode.sprParticipantsVED);
			foreach (sprParticipantsVEDRec r in dict.List)
			{
				// Records with a null BIN are never treated as duplicates.
				if (r.ITN.BIN != null && r.ITN.BIN == _data.ITN.BIN)
				{
					MessageBox.Show("Такая запись в справочнике УВЭД существует. (Такой БИН\\ИИН уже есть в справочнике)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
			}

			foreach (sprParticipantsVEDRec r in dict.List)
			{
				if (r.Name == _data.OrganizationName)
				{
					MessageBox.Show("Наименование организации не уникальное.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
			}

			var rec = new sprParticipantsVEDRec();
			rec.NameLang = 570;
			rec.Name = _data.OrganizationName;
			rec.IdentityCard.Assign(_data.IdentityCard);
			rec.BIN = _data.BIN;
			rec.OKPO = _data.OKPO;
			// The language is looked up by its ISO6391 code from the data's NameLang, and its ID
			// is stored, or 0 when no language matches.
			var language = AppData.Dictionarys.GetDictionary(SprCode.sprLanguage).Find("ISO6391", _data.NameLang);

			if (language == null)
			{
				rec.NameLang = 0;
			}
			else
			{
				rec.NameLang = ((sprLanguageRec)language).ID;
			}
			rec.Address.Assign(_data.Address);
			rec.ITN.Assign(_data.ITN);
			rec.IsFiz = !_data.IsOrganization;
			rec.IsRussian = false;

			// The record is added to OriginalList as well as List, so it shows in the current list
			// too.
			dict.OriginalList.Add(rec);
			dict.List.Add(rec);

			// Set after ITN was copied, so ARTN replaces the copied country program. The record is
			// then saved and Exec receives the G2 and the new record.
			rec.ITN.CountryProgram = CountryProgram.ARTN;
			rec.Save();
			dict.Exec(_data, rec);
		}

		private void EnableEvents()
		{
			rbOrg.Checked += RbOrg_Checked;
			rbFiz.Checked += RbOrg_Checked;

			rbInOrg.Checked += RbOrg_Checked;
			rbInFiz.Checked += RbOrg_Checked;

			TabControl.SelectionChanged += TabControl_SelectionChanged;
		}

		private void DisableEvents()
		{
			rbOrg.Checked -= RbOrg_Checked;
			rbFiz.Checked -= RbOrg_Checked;

			rbInOrg.Checked -= RbOrg_Checked;
			rbInFiz.Checked -= RbOrg_Checked;

			TabControl.SelectionChanged -= TabControl_SelectionChanged;
		}

		/// <summary>
		/// Shared by all four radios. IsOrganization comes from the pair on the active tab: tab 0
		/// reads rbOrg and tab 1 reads rbInOrg, e.g. tab 1 with rbInOrg checked gives true, and any
		/// other index gives false.
		/// </summary>
		private void RbOrg_Checked(object sender, RoutedEventArgs e)
		{
			DisableEvents();
			// Detached so that setting IsOrganization here does not call
			// InitOrganizationRadioButtons again through Data_PropertyChanged.
			_data.PropertyChanged -= Data_PropertyChanged;
			_data.IsOrganization = (TabControl.SelectedIndex == 0 && rbOrg.IsChecked == true) || (TabControl.SelectedIndex == 1 && rbInOrg.IsChecked == true);

			// Switching to an organization while identity card data exists asks first. Yes clears
			// the card, and No reverts to an individual.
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

			// Both pairs are set so the inactive tab shows the same choice.
			rbOrg.IsChecked = _data.IsOrganization;
			rbFiz.IsChecked = !_data.IsOrganization;

			rbInOrg.IsChecked = _data.IsOrganization;
			rbInFiz.IsChecked = !_data.IsOrganization;

			Redraw();
			_data.PropertyChanged += Data_PropertyChanged;
			EnableEvents();
		}

		private void Redraw()
		{
			eIdentityCard.Visibility = _data.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
			eInIdentityCard.Visibility = _data.IsOrganization ? Visibility.Collapsed : Visibility.Visible;
		}

        private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
			DisableEvents();
            // Handlers are detached while Tab is written, so the write does not call back into the
            // radio or tab handlers.
            _data.Tab = TabControl.SelectedIndex;
			EnableEvents();
		}

		private void linkInFIO_Click(object sender, RoutedEventArgs e)
		{
			var dic = AppData.Dictionarys.GetDictionary(SprCode.sprForeignPersons);
			// Exec is given the G2 object and no record.
			dic.Exec(_data, null);
		}

		private void bAddInVed_Click(object sender, RoutedEventArgs e)
		{
			var dict = (sprForeignPersons)AppData.Dictionarys.GetDictionary(SprCode.sprForeignPersons);
			if (string.IsNullOrWhiteSpace(_data.OrganizationName))
			{
				DXMessageBox.Show("Не заполненно поле организация.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
			var rec = new sprForeignPersonsRec();
			// The new record is filled from the G2 object before the search, so rec.Name is the
			// name being matched.
			rec.Assign(_data);
			int findIndex = -1;

			// Exact name match. The first matching record's ID and Lang are carried over, so the
			// new record takes its place, and findIndex marks where it sits.
			for (int i = 0; i < dict.List.Count; i++)
			{
				var r = (sprForeignPersonsRec)dict.List[i];
				if (r.Name == rec.Name)
				{
					rec.ID = r.ID;
					rec.Lang = r.Lang;
					findIndex = i;
					break;
				}
			}

			// The record is saved before the in-memory lists are updated.
			rec.Save();

			if (findIndex > -1)
			{
				// For an existing name only the List entry is replaced. A new name is added to
				// both OriginalList and List.
				dict.List[findIndex] = rec;
			}
			else
			{
				dict.OriginalList.Add(rec);
				dict.List.Add(rec);
			}

		}
	}
}
