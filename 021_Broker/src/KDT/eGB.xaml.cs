/*
 * An editor panel for a GBKdt payments collection of a KDT document, with a two-level layout. A
 * DevExpress master grid shows DataSource.ResultList, and a WPF DataGrid shows the Details of the
 * focused master row. Assigning DataSource creates the two-way bindings for the return amount, the
 * return currency and the MainObject auto-calculation flag, so it must be set before any button
 * handler runs. Adding and deleting master rows goes through DataSource.List, while moving rows up
 * and down goes through ResultList. Lookup dictionaries are opened for the document date, and the
 * BIN dialog edits a copy that is written back only on OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.Service;
using CommonControl;

namespace Broker.KDT
{
	/// <summary>
	/// Логика взаимодействия для eGB.xaml
	/// </summary>
	public partial class eGB : UserControl
	{
		/// <summary>
		/// Set while dataGridDetails_CellEditEnding calls CommitEdit. That commit raises
		/// CellEditEnding again, and the flag makes the nested call do nothing instead of
		/// recursing.
		/// </summary>
		private bool isManualEditCommit;

		public eGB()
		{
			InitializeComponent();
			// The column is found by position. If the transition-period flag is off, whatever
			// column comes last in the XAML is hidden.
			if (!AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateDT2) dataGridDetails.Columns[dataGridDetails.Columns.Count - 1].Visibility = Visibility.Hidden; //Скрыть столбец
		}

		#region SaveObject Support
#pragma warning disable 0612
		public UIElement DefaultElement
		{
			get { return this.ePaymentCode; }
		}
#pragma warning restore 0612

		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource",
			typeof(GBKdt), typeof(eGB), new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
		public GBKdt DataSource
		{
			get { return (GBKdt)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}
		/// <summary>
		/// Runs on every assignment. Null and any non-GBKdt value throw, so handlers that use
		/// DataSource can assume a GBKdt.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null) 
				throw new Exception("eGB.DataSource не может быть null.");
			eGB el = (eGB)sender;
			if (e.NewValue is GBKdt)
			{
				GBKdt bs1 = (GBKdt)e.NewValue;
				Binding mb3 = new Binding("ReturnAmount");
				mb3.Source = bs1;
				mb3.Mode = BindingMode.TwoWay;
				el.eReturnAmount.SetBinding(NumericEdit.EditValueProperty, mb3);
				Binding mb2 = new Binding("ReturnCurrency");
				mb2.Source = bs1;
				mb2.Mode = BindingMode.TwoWay;
				el.eReturnCurrency.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, mb2);
                //привязка флага расчета для автоматического режима платежей
                Binding mb4 = new Binding("AutoCalcGB");
                // The auto-calculation checkbox is bound to the owning document (MainObject), not
                // to the GBKdt itself.
                mb4.Source = bs1.MainObject;
                mb4.Mode = BindingMode.TwoWay;
                el.cbAuto.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, mb4);
                el.grid.ItemsSource = bs1.ResultList;
				// Focus goes to the last entry of List, even though the grid's rows come from
				// ResultList.
				if (bs1.List.Count > 0)
					el.view.FocusedRow = bs1.List[bs1.List.Count - 1];
			}
			else throw new Exception("eGB.DataSource не поддерживает тип данных \"" +
				e.NewValue.GetType().FullName + "\"");
		}
		#endregion SaveObject Support

		/// <summary>
		/// On Enter, the sender's pending binding value is pushed first and focus then moves to the
		/// next element. Marking the event handled stops other handlers from also reacting to this
		/// Enter.
		/// </summary>
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}

		private void linkCodePayment_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				// The document date selects which version of dictionary 35 is opened. After it
				// closes, focus goes back to the payment code editor.
				System.DateTime doc_date = GTDService.GetDocumentDate(DataSource);
				AppData.Dictionarys.GetDictionary(35, doc_date).Exec(view.FocusedRow, null);
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePaymentCode);
			}
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new item is created with the document as its owner, appended to the end, and
			// focused.
			var item = new GBItemKdt(DataSource.MainObject);
			DataSource.List.Add(item);
			view.FocusedRow = item;
		}

		/// <summary>
		/// Shows a warning if no row is focused and removes the row only after a Yes. Focus then
		/// moves to the last remaining entry, and is left alone if the list became empty.
		/// </summary>
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			GBItemKdt item = grid.GetFocusedRow() as GBItemKdt;
			if (item == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(item);
				if (DataSource.List.Count > 0)
					view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
			}
		}

		/// <summary>
		/// Tag must hold the LayerManager. This control's z-index tells it which layer to step back
		/// from.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		/// <summary>
		/// After confirmation, List ends with exactly one new blank item rather than empty, and
		/// that item gets the focus.
		/// </summary>
		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			GBItemKdt item = grid.GetFocusedRow() as GBItemKdt;
			if (DataSource.List.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					DataSource.List.Clear();
					DataSource.List.Add(new GBItemKdt(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}
			}
		}

		/// <summary>
		/// Fills the unbound NumRow column with the row handle plus one, so numbering follows the
		/// grid's displayed order. For example, the row at handle 0 shows 1 whatever its list
		/// index.
		/// </summary>
		private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
		}

		/// <summary>
		/// Only string values of PaymentCurrencyCode are reformatted. Any other value keeps the
		/// grid's default text.
		/// </summary>
		private void Grid_OnCustomColumnDisplayText(object sender, DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs e)
		{
			if (e.Column.FieldName == "PaymentCurrencyCode")
			{
					var val = e.Value as string;
					if (val != null)
						e.DisplayText = AppData.Properties.GBProperty.DisplayCurrencyCode(val);
			}
		}

		/// <summary>
		/// Opens dictionary 8, for the document date, on the focused master row.
		/// </summary>
		private void link_Click(object sender, RoutedEventArgs e)
		{
			if (this.view.FocusedRow != null)
			{
				System.DateTime doc_date = GTDService.GetDocumentDate(this.DataSource);
				AppData.Dictionarys.GetDictionary(8, doc_date).Exec(this.view.FocusedRow, null);
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Adds a detail row to the focused master row. When MainObject is a KDT, the row's
		/// identifiers are pre-filled from the declarant box named by GB_BinFromGrafa: "2", "8" or
		/// "9" pick g2, g8 or g9, and any other value picks g14. The new detail row is then
		/// selected.
		/// </summary>
		private void bAddDetail_Click(object sender, RoutedEventArgs e)
		{
			var item = this.grid.GetFocusedRow() as GBItem;
			if (item == null) return;
			var newItem = new GBItemKdt(DataSource.MainObject);
			BrokerDataClasses.KDT.KDT main = DataSource.MainObject as BrokerDataClasses.KDT.KDT;
			if (main != null)
			{
				Declarant declarant;

				switch (AppData.Properties.GBProperty.GB_BinFromGrafa)
				{
					case "2":
						declarant = main.g2;
						break;
					case "8":
						declarant = main.g8;
						break;
					case "9":
						declarant = main.g9;
						break;
					default:
						declarant = main.g14;
						break;
				}

				// IsLoaded is cleared while the fields are copied and set again afterwards. IsBIN
				// and IsIIN are always set as opposites, from IsOrganization.
				newItem.IsLoaded = false;
				newItem.IsBIN = declarant.IsOrganization;
				newItem.IsIIN = !declarant.IsOrganization;
				newItem.BIN = declarant.BIN;
				newItem.ITN.Assign(declarant.ITN);
				newItem.IsLoaded = true;
			}
			item.Details.Add(newItem);
			this.dataGridDetails.SelectedItem = newItem;
		}

		/// <summary>
		/// Refuses when only one detail remains, so this handler never empties Details. After a
		/// confirmed removal, the last detail is selected.
		/// </summary>
		private void bDeleteDetail_Click(object sender, RoutedEventArgs e)
		{
			var item = this.grid.GetFocusedRow() as GBItem;
			if (item == null) return;

			if (item.Details.Count == 1)
			{
				MessageBox.Show("Невозможно удалить последнюю запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			GBItemKdt itemDetail = this.dataGridDetails.SelectedItem as GBItemKdt;
			if (itemDetail == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				item.Details.Remove(itemDetail);
				if (item.Details.Count > 0)
					this.dataGridDetails.SelectedIndex = item.Details.Count - 1;

			}
		}

		/// <summary>
		/// Swaps the selected detail with the one before it. ResetBindings makes the grid redraw
		/// the replaced slots, and the selection follows the moved row. At index 0 nothing changes.
		/// </summary>
		private void bUpDetail_Click(object sender, RoutedEventArgs e)
		{
			var item = this.grid.GetFocusedRow() as GBItem;
			if (item == null) return;
			var itemDetail = this.dataGridDetails.SelectedItem as GBItem;
			if (itemDetail == null) return;

			var index = item.Details.IndexOf(itemDetail);

			if (index > 0)
			{
				item.Details[index] = item.Details[index - 1];
				item.Details[index - 1] = itemDetail;
				item.Details.ResetBindings();
				this.dataGridDetails.SelectedIndex = index - 1;
			}
		}

		/// <summary>
		/// Mirror of the up move. The last detail stays in place because index must be below Count
		/// - 1.
		/// </summary>
		private void bDownDetail_Click(object sender, RoutedEventArgs e)
		{
			var item = this.grid.GetFocusedRow() as GBItem;
			if (item == null) return;
			var itemDetail = this.dataGridDetails.SelectedItem as GBItem;
			if (itemDetail == null) return;

			int index = item.Details.IndexOf(itemDetail);

			if (index < item.Details.Count - 1)
			{
				item.Details[index] = item.Details[index + 1];
				item.Details[index + 1] = itemDetail;
				item.Details.ResetBindings();
				this.dataGridDetails.SelectedIndex = index + 1;
			}
		}

		/// <summary>
		/// Swaps the focused row with its predecessor in ResultList. For example, a row at index 2
		/// moves to 1. FocusedRow is cleared before being set, so the grid takes the new focus even
		/// after the swap.
		/// </summary>
		private void bUp_Click(object sender, RoutedEventArgs e)
		{
			var item = grid.GetFocusedRow() as GBItem;
			if (item == null) return;
			int index = DataSource.ResultList.IndexOf(item);
			if (index > 0)
			{
				DataSource.ResultList[index] = DataSource.ResultList[index - 1];
				DataSource.ResultList[index - 1] = item;
				view.FocusedRow = null;
				view.FocusedRow = DataSource.ResultList[index - 1];
			}
		}

		private void bDown_Click(object sender, RoutedEventArgs e)
		{
			var item = grid.GetFocusedRow() as GBItem;
			if (item == null) return;
			int index = DataSource.ResultList.IndexOf(item);
			if (index < DataSource.ResultList.Count - 1)
			{
				DataSource.ResultList[index] = DataSource.ResultList[index + 1];
				DataSource.ResultList[index + 1] = item;
				view.FocusedRow = null;
				view.FocusedRow = DataSource.ResultList[index + 1];
			}
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Opens dictionary 8 on the selected detail row for the document date. It behaves the same
		/// as the double-click handler below.
		/// </summary>
		private void ButtonEdit_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			var elem = dataGridDetails.SelectedItem as GBItem;
			if (elem != null)
			{
			System.DateTime doc_date = GTDService.GetDocumentDate(this.DataSource);
			AppData.Dictionarys.GetDictionary(8, doc_date).Exec(elem, null);
			}
		}

		private void ButtonEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var elem = dataGridDetails.SelectedItem as GBItem;
			if (elem != null)
			{
				System.DateTime doc_date = GTDService.GetDocumentDate(this.DataSource);
				AppData.Dictionarys.GetDictionary(8, doc_date).Exec(elem, null);
			}
		}

		/// <summary>
		/// Commits the whole row as soon as a cell edit ends, so the bound detail item gets the
		/// value without the user leaving the row.
		/// </summary>
		private void dataGridDetails_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
		{
			if (!isManualEditCommit)
			{
				isManualEditCommit = true;
				System.Windows.Controls.DataGrid grid = (System.Windows.Controls.DataGrid)sender;
				grid.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
				isManualEditCommit = false;
			}
		}

		private void dataGridDetails_CurrentCellChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A cleared date editor yields DateTime.MinValue instead of null.
		/// </summary>
		private void DateEdit_Loaded(object sender, RoutedEventArgs e)
		{
			var dateEdit = sender as DevExpress.Xpf.Editors.DateEdit;
			if (dateEdit != null) dateEdit.NullValue = DateTime.MinValue;
		}

		private void ButtonEdit_DefaultButtonClick_1(object sender, RoutedEventArgs e)
		{
			OpenBIN();
		}

		/// <summary>
		/// Edits the selected detail's BIN in a dialog. A new GBItem receives copies of the BIN,
		/// ITN and flags, so Cancel leaves the detail unchanged. On OK, the values are copied back,
		/// and then the detail's and the whole source's string values are recalculated.
		/// </summary>
		private void OpenBIN()
		{
			var elem = dataGridDetails.SelectedItem as GBItem;
			if (elem != null)
			{
				var gtdPay = new GBItem(this.DataSource.MainObject);
				gtdPay.IsLoaded = false;
				gtdPay.BIN = elem.BIN;
				gtdPay.ITN.Assign(elem.ITN);
				gtdPay.IsBIN = elem.IsBIN;
				gtdPay.IsIIN = elem.IsIIN;
				gtdPay.IsLoaded = true;
				GTD.GBBINWindow win = new GTD.GBBINWindow(gtdPay);
				LayerManager manager = this.Tag as LayerManager;
				if (manager != null)
				{
					win.Owner = manager.Owner;
				}
				// Places the dialog 20 units right of and below groupBox1's Canvas position,
				// converted to screen coordinates.
				Point pos = PointToScreen(new Point((int)Canvas.GetLeft(groupBox1) + 20, (int)Canvas.GetTop(groupBox1) + 20));
				win.Left = pos.X;
				win.Top = pos.Y;
				bool? result = win.ShowDialog();
				if (result == true)
				{
					elem.IsLoaded = false;
					elem.BIN = gtdPay.BIN;
					elem.IsLoaded = true;
					elem.ITN.Assign(gtdPay.ITN);
					elem.IsBIN = gtdPay.IsBIN;
					elem.IsIIN = gtdPay.IsIIN;
					elem.ReCalcStringValue();
					DataSource.ReCalcStringValue();
				}
			}
		}
	}
}
