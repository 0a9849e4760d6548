/*
 * Edits the transport-means section of a declaration record. A G18 object assigned through the
 * DataSource dependency property is bound to the header editors, and its List of TransportMeans
 * rows feeds a grid whose focused row drives the detail editors. DataSourceChanged wires the
 * bindings, picks grid columns by document format and subscribes data_PropertyChanged. It then
 * runs that handler once, so field enablement matches the loaded TransportModeCode. Button and key
 * handlers add, delete, import or look up rows through dictionary dialogs, and the two
 * Trailer…Proxy properties expose fields of the focused row, raising PropertyChanged whenever the
 * focused row changes or a lookup fills them.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Broker.Helpers;

namespace Broker.GTD
{
	/// <summary>
	/// Логика взаимодействия для eG21.xaml
	/// </summary>
	public partial class eG21 : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Registered in the static constructor with DataSourceChanged as its callback, so each
		/// assignment of a different value rebuilds the bindings and grid source.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;

		static eG21()
		{
			var metadata = new PropertyMetadata(DataSourceChanged);
			DataSourceProperty =
				DependencyProperty.Register("DataSource", typeof(G18), typeof(eG21), metadata);
		}

		public delegate void NoArgDelegate();

		public eG21()
		{
			this.InitializeComponent();
		}

		public G18 DataSource
		{
			get
			{
				return (G18)GetValue(DataSourceProperty);
			}
			set
			{
				SetValue(DataSourceProperty, value);
			}
		}

		public UIElement DefaultElement
		{
			get { return eTransportModeCode; }
		}

		private static void DataSourceChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs e) {
			// Null is rejected outright, and any type other than G18 is rejected further down, so
			// the control is never left without a usable source.
			if (e.NewValue == null)
			{
				throw new Exception("eG21.DataSource не может быть null.");
			}
			else
			{
				var _this = (eG21)sender;
				if (e.NewValue is G18)
				{
					var v = (G18)e.NewValue;
					// OnlyQnt is switched off while the transition date is still later than today;
					// only the date parts are compared, so on the transition day itself the flag
					// is kept.
					if (v.OnlyQnt) {
						if (TransitionPeriodProperty.TransitionPeriodDateDT_5_8_0.Date
							> DateTime.Today) {
							v.OnlyQnt = false;
						}
					}

					// Two-way bindings write header edits straight back into the G18 object that
					// was just assigned.
					var binding = new Binding("TransportModeCode");
					binding.Source = v;
					binding.Mode = BindingMode.TwoWay;
					_this.eTransportModeCode.SetBinding(BaseEdit.EditValueProperty, binding);

					binding = new Binding("NameObject");
					binding.Source = v;
					binding.Mode = BindingMode.TwoWay;
					_this.eNameObject.SetBinding(BaseEdit.EditValueProperty, binding);

					binding = new Binding("TransportMeansQuantiry");
					binding.Source = v;
					binding.Mode = BindingMode.TwoWay;
					_this.eCountTS.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);
					
					// Exactly one of the two identifier columns is removed from the grid, and the
					// standalone identifier editor and its label are shown only for the new
					// format.
					if (TransitionPeriodProperty.IsNewFormatDT(v))
					{
						_this.grid.Columns.Remove(_this.clmTransportSign);
						_this.eActiveTransportIdentifier.Visibility = Visibility.Visible;
						_this.tbActiveTransportIdentifier.Visibility = Visibility.Visible;
					}
					else
					{
						_this.grid.Columns.Remove(_this.clmActiveTransportIdentifier);
						_this.eActiveTransportIdentifier.Visibility = Visibility.Hidden;
						_this.tbActiveTransportIdentifier.Visibility = Visibility.Hidden;
					}

					// MethodTransport holds the selected index as a decimal string, e.g. "2"
					// selects the third item; empty or unparsable text leaves nothing selected.
					if (string.IsNullOrEmpty(v.MethodTransport))
					{
						_this.eMethodTransport.SelectedIndex = -1;
					}
					else
					{
						try
						{
							_this.eMethodTransport.SelectedIndex = Convert.ToInt32(v.MethodTransport);
						}
						catch (Exception)
						{
							_this.eMethodTransport.SelectedIndex = -1;
						}
					}

					_this.grid.ItemsSource = v.List;
					// An empty list gets one new row, so the FocusedRow assignment below always
					// has a row to point to.
					if (v.List.Count == 0)
					{
						v.List.AddNew();
					}
					_this.view.FocusedRow = v.List[v.List.Count - 1];
					// The handler is attached to the data object, and the call after it applies
					// the TransportModeCode rules once to the freshly loaded values, with a null
					// sender.
					v.PropertyChanged += new PropertyChangedEventHandler(_this.data_PropertyChanged);

					_this.data_PropertyChanged(null, new PropertyChangedEventArgs("TransportModeCode"));
				}
				else
				{
					throw new Exception("eG21.DataSource не поддерживает тип данных \"" +
						e.NewValue.GetType().FullName + "\"");
				}
			}
		}

		private void data_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "OnlyQnt" && DataSource.OnlyQnt) {
				// The user is asked only when some row is non-empty; with only blank rows the flag
				// is accepted silently. Yes replaces the list with a single blank row.
				if (DataSource.List.Any(s => !s.IsEmpty)) {
					if (System.Windows.MessageBox.Show("Очистить графу 21?",
						"Внимание", System.Windows.MessageBoxButton.YesNo,
						System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes) {
						DataSource.List.Clear();
						DataSource.List.Add(new TransportMeans(DataSource.MainObject));
						view.FocusedRow = DataSource.List[0];
					}
					else {
						// No puts the flag back, queued on the dispatcher so the reset happens
						// after the current change notification has returned instead of from
						// inside it.
						System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new NoArgDelegate(() => {
							DataSource.OnlyQnt = false;
						}));
					}
				}
			}
			if (e.PropertyName == "TransportModeCode") {
				// Method and object name are editable only for codes "71" and "72"; for any other
				// code both are disabled and their stored values are blanked, so switching the
				// mode away discards them.
				var transportType = DataSource.TransportModeCode == "71" || DataSource.TransportModeCode == "72";
				eMethodTransport.IsEnabled = transportType;
				eNameObject.IsEnabled = transportType;

				if (!transportType) {
					DataSource.MethodTransport = "";
					DataSource.NameObject = "";
					eMethodTransport.Text = "";
				}


			}
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new row shares the section's MainObject, is focused, and keyboard focus moves to
			// the identifier editor so typing can start at once.
			var v = new TransportMeans(DataSource.MainObject);
			DataSource.List.Add(v);
			view.FocusedRow = v;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTransportIdentifier);
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			// Only the focused row is deleted, after confirmation; if it was the last row the list
			// is left empty and no row is refocused.
			var obj = grid.GetFocusedRow() as TransportMeans;
			if (obj == null)
			{
				System.Windows.MessageBox.Show("Выберите запись для удаления!",
					"Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			var res = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
				"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (res == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(obj);
				if (DataSource.List.Count > 0)
				{
					view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
				}
			}
		}

		/// <summary>
		/// Going back relies on Tag holding the LayerManager and on this control's Z index
		/// identifying its layer.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		private void linkTS_Click(object sender, RoutedEventArgs e)
		{
			// Lookups run only when a row is focused; dictionary 13 receives the whole G18, while
			// the country lookup receives the focused row, and both use the document date from
			// GTDService. Focus returns to the editor either way.
			if (view.FocusedRow != null)
			{
				var date = GTDService.GetDocumentDate(DataSource);
				Dictionarys.GetDictionary(13, date).Exec(DataSource, null);
			}
			eTransportModeCode.Focus();
		}

		private void linkCountryCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var date = GTDService.GetDocumentDate(DataSource);
				Dictionarys.GetDictionary(1, date).Exec(view.FocusedRow, null);
			}
			eTransportMeansNationalityCode.Focus();
		}

		private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{

		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// F2 opens the lookup matching the editor that raised the event; for the kind and type
			// editors it does so only when the mode code is "31" or "32".
			if (e.Key == Key.F2)
			{
				if (sender == eTransportMeansNationalityCode)
				{
					linkCountryCode_Click(null, null);
					return;
				}
				if (sender == eTransportModeCode)
				{
					linkTS_Click(null, null);
					return;
				}
				if (sender == eTransportKindCode || sender == eType)
				{
					var transportType = DataSource.TransportModeCode == "31" ||
										DataSource.TransportModeCode == "32";
					if (transportType)
					{
						linkTransportKindCode_Click(null, null);
					}
					return;
				}
			}
			// Return commits the editor's binding and moves focus to the next element; the kind
			// and type editors skip the refresh.
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				if (sender != eType && sender != eTransportKindCode)
				{
					Utils.RefreshBinding(sender);
				}
				(Keyboard.FocusedElement as UIElement)?.MoveFocus(
					new TraversalRequest(FocusNavigationDirection.Next));
			}

			if (e.Key == Key.F2 && sender == eTransportModeCode)
			{
				linkTS_Click(null, null);
			}
			if (e.Key == Key.F2 && sender == eTransportMeansNationalityCode)
			{
				linkCountryCode_Click(null, null);
			}
			if (e.Key == Key.F2)
			{
				if (sender == eTransportKindCode || sender == eType)
				{
					var transportType = DataSource.TransportModeCode == "31" ||
										DataSource.TransportModeCode == "32";
					if (transportType)
					{
						linkTransportKindCode_Click(null, null);
					}
				}
			}
		}

		private void TrailerTypeFields_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Delete or Backspace in a read-only trailer editor clears both kind code and type
			// through the proxy setters and marks the key handled.
			if (e.Key == Key.Delete || e.Key == Key.Back)
			{
				if (sender is TextEdit editor && editor.IsReadOnly && CurrentRow != null)
				{
					TrailerTransportKindCodeProxy = "";
					TrailerTypeProxy = "";
					e.Handled = true;
				}
			}
		}


		private void eTransportIdentifier_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				// Return on an empty identifier first calls button1_Click, leaving the layer, then
				// does the usual refresh and focus move.
				if (string.IsNullOrEmpty(eTransportIdentifier.Text))
				{
					button1_Click(null, null);
				}
				Utils.RefreshBinding(sender);
				(Keyboard.FocusedElement as UIElement)?.MoveFocus(
					new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void eTransportMeansNationalityCode_LostKeyboardFocus(object sender,
			KeyboardFocusChangedEventArgs e)
		{
		}

		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow")
			{
				if (e.IsGetData)
				{
					// Row numbers are the grid row handle plus one, so the row at handle 0 shows
					// 1; writes to the column are ignored.
					e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
				}
			}
		}

		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			var obj = grid.GetFocusedRow() as TransportMeans;
			// After confirmation the list is replaced by one blank row; an already empty list is
			// left alone without asking.
			if (DataSource.List.Count > 0)
			{
				var res = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?",
				"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (res == MessageBoxResult.Yes)
				{
					DataSource.List.Clear();
					DataSource.List.Add(new TransportMeans(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}
			}
		}

		private void eMethodTransport_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			// Writes the selection back as its index string, the inverse of the parsing in
			// DataSourceChanged; -1 becomes an empty string.
			if(eMethodTransport.SelectedIndex == -1)
			{
				DataSource.MethodTransport = "";
			}
			else
			{
				DataSource.MethodTransport = eMethodTransport.SelectedIndex.ToString();
			}
			
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
			// ClearEmpty runs on unload only when OnlyQnt is off.
			if (!DataSource.OnlyQnt) {
				DataSource.ClearEmpty();
			}
		}

		private void bImport_Click(object sender, RoutedEventArgs e)
		{
			var result = ExcelImportDlg.ShowExcelImportDialog(DataSource.List, DataSource.MainObject, null, false);
			// The dialog returns a nullable bool; only true raises a List change on the G18.
			if (result == true)
			{
				DataSource.DoPropertyChanged("List");
			}
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			// The instruction key is the letter g followed by the text of the Title element.
			Helper.OpenInstruction(DataSource, "g" + Title.Text);
		}

		/// <summary>
		/// Вызов диалогового окна выбора вида транспортного средтва
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linkTransportKindCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				// Dictionary 58 is opened on the focused row, then both proxies are raised so
				// bindings re-read the row's kind code and type after the dialog.
				Dictionarys.GetDictionary(58, true).Exec(view.FocusedRow, null);
				OnPropertyChanged("TrailerTypeProxy");
				OnPropertyChanged("TrailerTransportKindCodeProxy");
				eTransportKindCode.Focus();
			}
		}

		/// <summary>
		/// Вызов диалогового окна выбора марки/модели транспортного средтва
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linkTransportMarkCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				var date = GTDService.GetDocumentDate(DataSource);
				Dictionarys.GetDictionary(59, date).Exec(view.FocusedRow, null);
			}
		}

		/// <summary>
		/// Обработчик события двойного клика для поля Вид транспортного средства
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void eTransportKindCode_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Double-click opens the kind dialog only for mode codes "31" or "32" and only when
			// the editor is not read-only.
			var transportType = DataSource.TransportModeCode == "31" ||
				DataSource.TransportModeCode == "32";
			if (transportType)
			{
				if (sender is TextEdit editor && !editor.IsReadOnly)
				{
					linkTransportKindCode_Click(sender, null);
				}
			}
		}

		/// <summary>
		/// Обработчик события двойного клика для поля Марка/модель транспортного средства
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void eType_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Same guard as the kind editor, and it opens the same kind dialog through
			// linkTransportKindCode_Click.
			var transportType = DataSource.TransportModeCode == "31" || 
				DataSource.TransportModeCode == "32";
			if (transportType)
			{
				if (sender is TextEdit editor && !editor.IsReadOnly)
				{
					linkTransportKindCode_Click(sender, null);
				}
			}
		}

		/// <summary>
		/// Null when no row is focused or the row is not a TransportMeans, which makes both proxies
		/// read null and ignore writes.
		/// </summary>
		private TransportMeans CurrentRow => view.FocusedRow as TransportMeans;

		public string TrailerTransportKindCodeProxy
		{
			get => CurrentRow?.TransportKindCode;
			set
			{
				if (CurrentRow == null) return;

				// The working-zone flag is true only when MainObject is a GTD with Resolution 2
				// and the mode code is "31" or "32"; a non-GTD main object gives false.
				var gtd = DataSource?.MainObject as BrokerDataClasses.GTD;
				bool? isWorkingZone = gtd?.Resolution == 2
									  && (DataSource.TransportModeCode == "31"
									  || DataSource.TransportModeCode == "32");
		
				// The helper receives the whole row, so both proxies are raised afterwards, since
				// either field may have changed.
				TrailerTransportHelper.ApplyTrailerCode(CurrentRow, value, isWorkingZone == true, IsLoaded);
															   
				OnPropertyChanged(nameof(TrailerTypeProxy));
				OnPropertyChanged(nameof(TrailerTransportKindCodeProxy));
			}
		}

		public string TrailerTypeProxy
		{
			get => CurrentRow?.Type;
			set
			{
				if (CurrentRow == null) return;

				// Same working-zone rule as the kind-code setter.
				bool? isWorkingZone = (DataSource?.MainObject as BrokerDataClasses.GTD)?.Resolution == 2
				                      && (DataSource.TransportModeCode == "31"
				                          || DataSource.TransportModeCode == "32");

				TrailerTransportHelper.ApplyTrailerName(CurrentRow, value, isWorkingZone == true, IsLoaded);

				OnPropertyChanged(nameof(TrailerTypeProxy));
				OnPropertyChanged(nameof(TrailerTransportKindCodeProxy));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		}

		/// <summary>
		/// Switching rows re-raises both proxies so the trailer editors show the newly focused row.
		/// </summary>
		private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			OnPropertyChanged(nameof(TrailerTypeProxy));
			OnPropertyChanged(nameof(TrailerTransportKindCodeProxy));
		}
	}
}
