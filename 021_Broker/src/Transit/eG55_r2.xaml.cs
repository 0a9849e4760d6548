/*
 * A WPF editor for the transhipment records held by a G55_r2 object. SetDataSource must run first.
 * It stores the data, fills the lookup combo boxes from dictionaries chosen by the document date,
 * builds the carrier choices from the TD's g50_r2 carriers, and binds the grid to data.List,
 * making sure the list holds at least one record. The button handlers then add or remove records,
 * the link handlers pass the focused record to a dictionary's Exec, and unloading calls ClearEmpty
 * on the data.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using Core;
using Sender;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eG55_r2.xaml
	/// </summary>
	public partial class eG55_r2 : UserControl
	{
		/// <summary>
		/// Set only by SetDataSource, and read by every handler below, so the handlers depend on
		/// SetDataSource having run.
		/// </summary>
		G55_r2 _data;

		public eG55_r2()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns the transport mode editor, which is also the editor bAdd_Click focuses after
		/// adding a record.
		/// </summary>
		public UIElement DefaultElement
		{
			get { return eUnifiedTransportModeCode; }
		}

		public void SetDataSource(G55_r2 data)
		{
			_data = data;

			// The document date picks the dictionary for each lookup, but dictionary 58 is fetched
			// without a date, both here and in linkTransportTypeCode_Click.
			var d = GTDService.GetDocumentDate(data);
			var d53 = AppData.Dictionarys.GetDictionary(1, d);
			var r53 = (d53.List as IEnumerable<sprCountryRec>).OrderBy(x => x.Code).ToList();
			// Null CodeLat2 values are replaced with empty strings. The same sorted list r53 is
			// reused for eRegistrationNationalityCountry, so both combos show the same items.
			r53.ForEach(x => x.CodeLat2 = x.CodeLat2 == null ? "" : x.CodeLat2);
			eReloadCountry.ItemsSource = r53;

			// The blank first entry allows no carrier to be chosen. Carriers are numbered from 1
			// in CarrierDetails order, so two carriers give "", "1" and "2".
			var lstCarrier = new List<CarrierInfo> { new CarrierInfo { Num = "", Name = "" }, };
			// Assumes MainObject is a TD and that every CarrierDetails item is a Declarant.
			for (int i = 0; i < (data.MainObject as TD).g50_r2.CarrierDetails.Count; i++)
			{
				lstCarrier.Add(new CarrierInfo() { Num = (i + 1).ToString(), Name = (((data.MainObject as TD).g50_r2.CarrierDetails[i] as Declarant).OrganizationName) });
			}
			eCarrier.ItemsSource = lstCarrier;

			var d56 = AppData.Dictionarys.GetDictionary(13, d);
			var r56 = new List<sprTransportRec> { new sprTransportRec { Code = "", Name = "" } };
			r56.AddRange((d56.List as IEnumerable<sprTransportRec>).OrderBy(x => x.Code));
			eUnifiedTransportModeCode.ItemsSource = r56;
			
			var d59 = AppData.Dictionarys.GetDictionary(58);
			var r59 = new List<sprTransportKindsRec> { new sprTransportKindsRec { Code = "", Name = "" } };
			r59.AddRange((d59.List as IEnumerable<sprTransportKindsRec>).OrderBy(x => x.Code));
			eTransportTypeCode.ItemsSource = r59;

			var d60 = AppData.Dictionarys.GetDictionary(59, d);
			var r60 = new List<sprTransportMarksRec> { new sprTransportMarksRec { Code = "", Name = "" } };
			// Vehicle makes are sorted by Name, while the other lookups are sorted by Code.
			r60.AddRange((d60.List as IEnumerable<sprTransportMarksRec>).OrderBy(x => x.Name));
			eVehicleMakeCode.ItemsSource = r60;

			eRegistrationNationalityCountry.ItemsSource = r53;


			grid.ItemsSource = data.List;

			//создаем первую пустую запись
			if (data.List.Count == 0)
			{
				var rec = new TranshipmentDetailsType(data.MainObject as BrokerSaveObject);
				data.List.Add(rec);
			}
			// Focuses the last record, which is the blank one just added when the list started
			// empty.
			view.FocusedRow = data.List[data.List.Count - 1];
		}


		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Enter pushes the editor's value through Utils.RefreshBinding and then moves focus to
			// the next element, much as Tab would.
			if (e.Key == Key.Return)
				if (Keyboard.FocusedElement != null)
				{
					Utils.RefreshBinding(sender);
					(Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Runs when the editor closes and pairs with the blank records that this control
			// inserts.
			_data.ClearEmpty();
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			string file = FileUtils.GetPath() + @"Instructions\TD.docx";
			// A missing instruction file raises an exception. An existing file is started through
			// the shell.
			if (!System.IO.File.Exists(file))
				throw new Exception(string.Format("Не найден файл \"{0}\".", file));
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file));
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new record is linked to the same MainObject, focused, and ready for input in the
			// transport mode editor.
			var rec = new TranshipmentDetailsType(_data.MainObject as BrokerSaveObject);
			_data.List.Add(rec);
			view.FocusedRow = rec;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this),
				eUnifiedTransportModeCode);
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			var rec = grid.GetFocusedRow() as TranshipmentDetailsType;
			// The focused row must be a TranshipmentDetailsType. Deleting a single record can
			// leave the list empty.
			if (rec == null)
			{
				MessageBox.Show("Выберите запись для удаления!",
					"Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult dlgresult = MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
				"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (dlgresult == MessageBoxResult.Yes)
			{
				_data.List.Remove(rec);
			}
		}

		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			// An empty list does nothing. After Clear, one fresh record is added and focused,
			// keeping the same one-record minimum that SetDataSource sets up.
			if (_data.List.Count > 0)
			{
				MessageBoxResult dlgresult = MessageBox.Show("Вы действительно хотите удалить все записи?",
					"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (dlgresult == MessageBoxResult.Yes)
				{
					_data.List.Clear();
					_data.List.Add(new TranshipmentDetailsType(_data.MainObject as BrokerSaveObject));
					view.FocusedRow = _data.List[0];
				}
			}
		}

		private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			if (Equals(e.Column.FieldName, "NumRow"))
			{
				if (e.IsGetData)
				{
					// NumRow shows the grid row handle plus one, so the row at handle 0 shows 1.
					e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
				}
			}
		}

		private void linkUnifiedTransportModeCode_Click(object sender, RoutedEventArgs e)
		{
			// Each link handler follows this pattern: if a row is focused, fetch the same
			// dictionary that SetDataSource used and Exec it on the row. Focus then returns to the
			// matching editor either way.
			if (view.FocusedRow != null)
			{
				var d = GTDService.GetDocumentDate(_data);
				var d56 = AppData.Dictionarys.GetDictionary(13, d);
				d56.Exec(view.FocusedRow, null);
			}
			eUnifiedTransportModeCode.Focus();
		}

		private void linkTransportTypeCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var d59 = AppData.Dictionarys.GetDictionary(58);
				d59.Exec(view.FocusedRow, null);
			}
			eTransportTypeCode.Focus();
		}

		private void linkVehicleMakeCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var d = GTDService.GetDocumentDate(_data);
				var d60 = AppData.Dictionarys.GetDictionary(59, d);
				d60.Exec(view.FocusedRow, null);
			}
			eVehicleMakeCode.Focus();
		}

		private void linkRegistrationNationalityCountry_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var d = GTDService.GetDocumentDate(_data);
				var d53 = AppData.Dictionarys.GetDictionary(1, d);
				// Unlike the other links, the country links pass a property of the row instead of
				// the row itself.
				d53.Exec((view.FocusedRow as TranshipmentDetailsType).RegistrationNationalityCountry, null);
			}
			eRegistrationNationalityCountry.Focus();
		}

		private void linkCustomsOfficeCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var d = GTDService.GetDocumentDate(_data);
				// This dictionary takes an extra argument, 570, and is not bound to any combo in
				// SetDataSource.
				var d561 = AppData.Dictionarys.GetDictionary(14, 570, d);
				d561.Exec(view.FocusedRow, null);
			}
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this),
				eCustomsOfficeCode);
		}

		private void linkReloadCountry_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var d = GTDService.GetDocumentDate(_data);
				var d53 = AppData.Dictionarys.GetDictionary(1, d);
				d53.Exec((view.FocusedRow as TranshipmentDetailsType).ReloadCountry, null);
			}
			eReloadCountry.Focus();
		}
	}

	/// <summary>
	/// Item type for eCarrier; Num is the carrier's number starting at 1, or "" for the blank
	/// choice.
	/// </summary>
	public class CarrierInfo
	{
		public string Num { get; set; }
		public string Name { get; set; }
	}
}
