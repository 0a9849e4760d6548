/*
 * A user control edits the G55_Data records of a G55 source in a grid, alongside detail fields for
 * the focused record. Setting DataSource binds the grid to the source's List and focuses a row.
 * The add, copy and delete buttons change that List and move the focused row. Hyperlinks, and F2
 * in some fields, open lookup dictionaries that write into the focused record. Most lookups are
 * dated by GTDService.GetDocumentDate of the current source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Broker.Transit
{
	public partial class eG55_2: UserControl
	{
		public static readonly DependencyProperty DataSourceProperty =
			DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Transit.G55), typeof(eG55_2), new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
		/// <summary>
		/// Null and non-G55 values throw. For a G55, the grid is bound to List, and an empty list
		/// gets a new row so the editors always have a record. Then the last row is focused: an
		/// empty list becomes one row, and index 0 is focused.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if(e.NewValue == null) throw new Exception("G55.DataSource не может быть null.");
			eG55_2 a = (eG55_2) sender;
			if(e.NewValue is BrokerDataClasses.Transit.G55)
			{
				BrokerDataClasses.Transit.G55 p = (BrokerDataClasses.Transit.G55) e.NewValue;
				a.grid.ItemsSource = p.List;
				if(p.List.Count == 0) p.List.AddNew();
				a.view.FocusedRow = p.List[p.List.Count - 1];
			}
			else throw new Exception("eG44_.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}
		public BrokerDataClasses.Transit.G55 DataSource
		{
			// The getter uses "as", so it returns null for a stored value that is not a G55.
			get { return this.GetValue(DataSourceProperty) as BrokerDataClasses.Transit.G55; }
			set { this.SetValue(DataSourceProperty, value); }
		}

		public eG55_2()
		{
			this.InitializeComponent();
		}

		public eG55_2(object dataSource)
		{
			this.InitializeComponent();
		}
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}


		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Enter moves focus to the next element. For the fields listed, F2 runs the matching
			// hyperlink handler, and the null arguments are never read by those handlers.
			if(e.Key == Key.Return) ((UIElement) Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			else if(e.Key == Key.F2)
			{
				if(sender == eReloadingCustomsOfficeCode || sender == eReloadingCustomsOfficeName) Hyperlink_Click(null, null);
				else if(sender == eReloadCountryCode || sender == eReloadCountryName) Hyperlink_Click_2(null, null);
				else if(sender == eTransportMeansNationalityCode) Hyperlink_Click_1(null, null);
			}
		}
		/// <summary>
		/// This is the field that gets focus after a row is added or copied.
		/// </summary>
		public UIElement DefaultElement
		{
			get { return this.eReloadingCustomsOfficeCode; }
		}
		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// The lookup receives the whole focused row. Focus returns to the office code field
			// even when no row is focused.
			if(this.view.FocusedRow != null)
			{
				DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, date).Exec(this.view.FocusedRow, null);
			}
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eReloadingCustomsOfficeCode);
		}
		private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
		{
			if(this.view.FocusedRow != null)
			{
				DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
				// The result goes into the Country of the row's ReloadingTransportMeans.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, date).Exec((this.view.FocusedRow as BrokerDataClasses.Transit.G55_Data).ReloadingTransportMeans.Country, null);             
			}
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eTransportMeansNationalityCode);
		}
		private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
		{
			if(this.view.FocusedRow != null)
			{
				DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
				// This is the same dictionary as the nationality lookup, but it fills
				// ReloadCountry.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, date).Exec((this.view.FocusedRow as BrokerDataClasses.Transit.G55_Data).ReloadCountry, null);
			}
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eReloadCountryName);
		}

		#region G55


		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new record is built with the source's MainObject, cast to BrokerSaveObject,
			// appended, and then focused.
			var Data = new BrokerDataClasses.Transit.G55_Data(DataSource.MainObject as BrokerDataClasses.BrokerSaveObject);
			DataSource.List.Add(Data);
			view.FocusedRow = Data;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.DefaultElement);
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			var Data = grid.GetFocusedRow() as BrokerDataClasses.Transit.G55_Data;
			if(Data == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			// Nothing is removed unless Yes is chosen.
			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if(result == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(Data);
				// The last remaining row gets focus. When the list becomes empty, this code sets
				// no focused row.
				if(DataSource.List.Count > 0)
					view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
			}
		}

		private void bCopy21_Click(object sender, RoutedEventArgs e)
		{
			var Data = new BrokerDataClasses.Transit.G55_Data(DataSource.MainObject as BrokerDataClasses.BrokerSaveObject);
			DataSource.List.Add(Data);
			// Assign reads FocusedRow before the next line moves focus, so the copy takes the
			// previously focused record's values.
			Data.Assign(this.view.FocusedRow);
			view.FocusedRow = Data;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.DefaultElement);
		}

		private void linkTransportKindCode_Click(object sender, RoutedEventArgs e)
		{
			if(this.view.FocusedRow != null)
			{
				var Data = (BrokerDataClasses.Transit.G55_Data) this.view.FocusedRow;
				// Unlike the other lookups, this dictionary is fetched without a document date.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(58).Exec(Data.ReloadingTransportMeans, null);
				this.eTransportKindCode.Focus();
			}
		}
		private void linkTransportMarkCode_Click(object sender, RoutedEventArgs e)
		{
			if(this.view.FocusedRow != null)
			{
				var Data = (BrokerDataClasses.Transit.G55_Data) this.view.FocusedRow;
				DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
				// Focus moves to the nationality code field, not the mark field.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(59, date).Exec(Data.ReloadingTransportMeans, null);
				this.eTransportMeansNationalityCode.Focus();
			}
		}

		#endregion

	}
}
