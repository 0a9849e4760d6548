/*
 * A WPF user control that edits a G18 transit section: transport mode code, object name, transport
 * method, a count of transport means, and a grid of TransportMeans rows. Setting DataSource binds
 * each header editor two-way to the matching G18 property and gives the grid the G18's List, so
 * the DataSource must be set before any button handler runs. Button handlers add, delete or clear
 * rows, run dictionary lookups, copy the whole section into the owning TD's g21, and step back a
 * layer through the LayerManager held in Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.Transit;
using TransportMeans = BrokerDataClasses.Transit.TransportMeans;
using G18 = BrokerDataClasses.Transit.G18;

namespace Broker.Transit
{
	/// <summary>
	/// Логика взаимодействия для eG18.xaml
	/// </summary>
	public partial class eG18 : UserControl
	{
		public System.Windows.UIElement DefaultElement { get { return eTransportModeCode; } }
		public static readonly DependencyProperty DataSourceProperty;
		static eG18()
		{
			// The change callback runs on every assignment of DataSource, so assigning a different
			// G18 rebinds all editors and the grid to it.
			PropertyMetadata metaData = new PropertyMetadata(DataSourceChanged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G18), typeof(eG18), metaData);
		}
		public eG18()
		{
			InitializeComponent();
		}
		public G18 DataSource { get { return (G18)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Null is rejected with an exception, so DataSource can only be replaced by another
			// G18 and never cleared.
			if (e.NewValue == null) throw new Exception("eG18.DataSource не может быть null.");
			eG18 c = (eG18)sender;
			if (e.NewValue is G18)
			{
				G18 ds = (G18)e.NewValue;
				Binding b;
				// Each binding names ds as its Source instead of relying on DataContext, and
				// TwoWay mode writes editor changes straight back into the G18.
				b = new Binding("TransportModeCode");
				b.Source = ds;
				b.Mode = BindingMode.TwoWay;
				c.eTransportModeCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);
				b = new Binding("NameObject");
				b.Source = ds;
				b.Mode = BindingMode.TwoWay;
				c.eNameObject.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);
				b = new Binding("MethodTransport");
				b.Source = ds;
				b.Mode = BindingMode.TwoWay;
				c.eMethodTransport.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, b);
				b = new Binding("TransportMeansQuantiry");
				b.Source = ds;
				b.Mode = BindingMode.TwoWay;
				c.eCountTS.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);
				c.grid.ItemsSource = ds.List;
				// An empty list gets one blank row, so the grid always has an editable row; the
				// last row is then focused, for example index 2 in a list of three.
				if (ds.List.Count == 0)
					ds.List.AddNew();
				c.view.FocusedRow = ds.List[ds.List.Count - 1];
			}
			else throw new Exception("eG18.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new row is built with the same MainObject as the section, appended, focused in
			// the grid, and keyboard focus moves to the identifier editor within this control's
			// focus scope.
			var tr = new TransportMeans(DataSource.MainObject);
			DataSource.List.Add(tr);
			view.FocusedRow = tr;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTransportIdentifier);
		}
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			// A null focused row means nothing to delete, so the user is warned; after a confirmed
			// removal the last remaining row is focused, and none if the list is now empty.
			var tr = grid.GetFocusedRow() as TransportMeans;
			if (tr == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

			if (result == MessageBoxResult.Yes) //Yes
			{
				DataSource.List.Remove(tr);
				if (DataSource.List.Count > 0) view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
			}
		}
		/// <summary>
		/// Tag must hold a LayerManager; this control's own Z-index tells it which layer to leave.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}
		private void linkTS_Click(object sender, RoutedEventArgs e)
		{
			// Dictionary 13 runs against the whole G18, but only when a grid row is focused; focus
			// returns to the mode editor either way.
			if (view.FocusedRow != null)
				AppData.Dictionarys.GetDictionary(13).Exec(DataSource, null);
			eTransportModeCode.Focus();
		}
		private void linkCountryCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				// The country dictionary is fetched for the document's date and applied to the
				// focused row.
				DateTime dt = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
				AppData.Dictionarys.GetDictionary(1, dt).Exec(view.FocusedRow, null);
			}
			eTransportMeansNationalityCode.Focus();
		}
		private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
		}
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// F2 opens the lookup that matches the editor raising the key; the handlers accept
			// null arguments because they ignore them.
			if (e.Key == Key.F2)
			{
				if (sender == eTransportMeansNationalityCode)
					linkCountryCode_Click(null, null);

				else if (sender == eTransportModeCode)
					linkTS_Click(null, null);
			}
			else if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}

		}

		private void eTransportIdentifier_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				// Enter on an empty identifier also steps back a layer, then still refreshes the
				// binding and moves focus on.
				if (string.IsNullOrEmpty(eTransportIdentifier.Text))
				{
					button1_Click(null, null);
				}

				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void bCopy21_Click(object sender, RoutedEventArgs e)
		{
			MessageBoxResult result = MessageBox.Show("Копировать данные в графу 21?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes) //Yes
			{
				// Nothing is copied unless MainObject is a TD; g21's rows are cleared first, then
				// only non-empty rows are copied field by field into new rows owned by td.
				TD td = DataSource.MainObject as TD;
				if (td == null) return;
				td.g21.List.Clear();
				td.g21.MethodTransport = DataSource.MethodTransport;
				td.g21.NameObject = DataSource.NameObject;
				td.g21.TransportModeCode = DataSource.TransportModeCode;
				foreach (TransportMeans tr in DataSource.List)
				{
					if (!tr.IsEmpty)
					{
						TransportMeans tr2 = new TransportMeans(td);
						tr2.Country.Code = tr.Country.Code;
						tr2.Country.Name = tr.Country.Name;
						tr2.TransportIdentifier = tr.TransportIdentifier;
						tr2.TransportKindCode = tr.TransportKindCode;
						tr2.TransportMarkCode = tr.TransportMarkCode;
						tr2.TransportMeansNationalityCode = tr.TransportMeansNationalityCode;
						tr2.TransportSign = tr.TransportSign;
						tr2.VIN = tr.VIN;
						td.g21.List.Add(tr2);
					}
				}
			}
		}

		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
			{
				// The list index is mapped to its grid row handle, so numbering follows the grid's
				// display order; handle 0 shows as 1.
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}

		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			// After clearing, one fresh row is added and focused so the grid keeps an editable
			// row.
			if (DataSource.List.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					DataSource.List.Clear();
					DataSource.List.Add(new TransportMeans(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}

			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// DataSource must still be set when the control unloads, because ClearEmpty is called
			// on it here.
			DataSource.ClearEmpty();
		}

		private void EMethodTransport_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Backspace or Delete empties the whole combo value instead of editing its text.
			if (e.Key == Key.Back || e.Key == Key.Delete)
			{
				(sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue = null;
			}
		}
	}
}
