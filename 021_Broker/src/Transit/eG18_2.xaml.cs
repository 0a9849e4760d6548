/*
 * A WPF user control that edits one G18 record: its scalar fields are bound two-way to editors,
 * and its List of TransportMeans rows is shown in a DevExpress grid. Setting DataSource, which
 * must be a non-null G18, builds the bindings and chooses the layout, so every handler below
 * assumes it is already set. The method combo holds a 0-based index while the data holds a 1-based
 * number string, and both directions of that mapping live here. Rows can be added, deleted and
 * filled from dictionaries via links or F2. They can also be copied into g21 of the owning TD, and
 * empty rows are dropped when the control unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using DevExpress.Xpf.Editors;
using Sector.Core;
using TransportMeans = BrokerDataClasses.Transit.TransportMeans;
using G18 = BrokerDataClasses.Transit.G18;

namespace Broker.Transit
{
	/// <summary>
	/// Логика взаимодействия для eG18_2.xaml
	/// </summary>
	public partial class eG18_2: UserControl
	{
		/// <summary>
		/// Each new value goes through DataSourceChanged, which rebuilds the bindings and the
		/// layout.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Transit.G18), typeof(eG18_2), new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
		public UIElement DefaultElement { get{ return eTransportModeCode; } }

		public eG18_2()
		{
			InitializeComponent();
		}

		public G18 DataSource
		{
			get { return (G18)this.GetValue(DataSourceProperty); }
			set { this.SetValue(DataSourceProperty, value); }
		}

		/// <summary>
		/// Null or non-G18 values throw. Otherwise it binds three fields, picks a layout, maps
		/// MethodTransport to the combo and attaches the list to the grid. It then subscribes to
		/// PropertyChanged and runs that handler once.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if(e.NewValue == null)
				throw new Exception("eG18_2.DataSource не может быть null.");

			eG18_2 v = (eG18_2)sender;

			if(e.NewValue is G18)
			{
				G18 data = (G18)e.NewValue;

				// TwoWay makes edits in the editor write straight back into the G18 object.
				Binding b = new Binding("TransportModeCode");
				b.Source = data;
				b.Mode = BindingMode.TwoWay;
				v.eTransportModeCode.SetBinding(TextEdit.EditValueProperty, b);

				b = new Binding("NameObject");
				b.Source = data;
				b.Mode = BindingMode.TwoWay;
				v.eNameObject.SetBinding(TextEdit.EditValueProperty, b);

				b = new Binding("TransportMeansQuantiry");
				b.Source = data;
				b.Mode = BindingMode.TwoWay;
				v.eCountTS.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

				// Exactly one of the two identifier columns is removed, and the matching editor
				// and its label are shown or hidden to fit.
				if (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsNewFormatDT(data))
				{
					v.grid.Columns.Remove(v.clmTransportSign);
					v.eTransportSign.Visibility = Visibility.Hidden;
					v.eActiveTransportIdentifier.Visibility = Visibility.Visible;
					v.tbActiveTransportIdentifier.Visibility = Visibility.Visible;
				}
				else
				{
					v.grid.Columns.Remove(v.clmActiveTransportIdentifier);
					v.eTransportSign.Visibility = Visibility.Visible;
					v.eActiveTransportIdentifier.Visibility = Visibility.Hidden;
					v.tbActiveTransportIdentifier.Visibility = Visibility.Hidden;
				}

				// MethodTransport is a 1-based number string. For example "2" selects index 1,
				// while an empty value or one that Convert.ToInt32 rejects leaves nothing
				// selected.
				if(String.IsNullOrEmpty(data.MethodTransport))
				{
					v.eMethodTransport.SelectedIndex = -1;
				}
				else
				{
					try
					{
						v.eMethodTransport.SelectedIndex = Convert.ToInt32(data.MethodTransport) - 1;
					}
					catch(Exception)
					{
						v.eMethodTransport.SelectedIndex = -1;
					}
				}

				v.grid.ItemsSource = data.List;
				// An empty list gets one blank row, so the grid always has a row, and the last row
				// gets focus.
				if(data.List.Count == 0)
					data.List.AddNew();
				v.view.FocusedRow = data.List[data.List.Count-1];
				data.PropertyChanged += v.data_PropertyChanged;
				// No change event fires at load, so calling the handler directly applies the
				// initial enabled state.
				v.data_PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs("TransportModeCode"));
			}
			else
				throw new Exception("eG18_2.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}

		/// <summary>
		/// Only TransportModeCode matters here. The method combo and object name are enabled only
		/// for codes "71" or "72". Any other code also clears both values in the data and the combo
		/// text.
		/// </summary>
		private void data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "TransportModeCode")
			{
				bool fl = DataSource.TransportModeCode == "71" || DataSource.TransportModeCode == "72";
				this.eMethodTransport.IsEnabled = fl;
				this.eNameObject.IsEnabled = fl;
				if(!fl)
				{
					DataSource.MethodTransport = "";
					DataSource.NameObject = "";
					this.eMethodTransport.Text = "";
				}
			}
		}


		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// The new row is created with the MainObject that DataSource holds as a SaveObject,
			// and the cursor goes to the identifier editor.
			TransportMeans p = new TransportMeans((DataSource as SaveObject).MainObject);
			DataSource.List.Add(p);
			view.FocusedRow = p;
			FocusManager.SetFocusedElement(
				FocusManager.GetFocusScope(this), eTransportIdentifier);
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			// With no focused row the user is only warned. After a confirmed removal the last
			// remaining row gets focus, and if none remain nothing is focused.
			TransportMeans p = grid.GetFocusedRow() as TransportMeans;
			if(p == null)
			{
				MessageBox.Show("Выберите запись для удаления!","Внимание!",MessageBoxButton.OK,MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?","Внимание!",MessageBoxButton.YesNo,MessageBoxImage.Question);
			if(res == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(p);
				if(DataSource.List.Count > 0)
					view.FocusedRow = DataSource.List[DataSource.List.Count-1];
			}
		}

		/// <summary>
		/// Tag must hold a LayerManager; the control's Z index tells it which layer to go back
		/// from.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		private void linkTS_Click(object sender, RoutedEventArgs e)
		{
			if(view.FocusedRow != null)
			{
				// Dictionary 13 takes the document date and is applied to the whole DataSource,
				// not to the row. Focus returns to the mode code editor either way.
				DateTime dd = GTDService.GetDocumentDate(this.DataSource);
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(13, dd).Exec(this.DataSource);
			}
			eTransportModeCode.Focus();
		}

		private void linkCountryCode_Click(object sender, RoutedEventArgs e)
		{
			if(view.FocusedRow != null)
			{
				DateTime dd = GTDService.GetDocumentDate(this.DataSource);
				// This lookup fills the focused row rather than DataSource.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(1,dd).Exec(view.FocusedRow);
			}
			eTransportMeansNationalityCode.Focus();
		}

		private void grid_CustomColumnDisplayText(object sender, DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs e)
		{
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			//обработка типовых клавиш F2 (словарь), Enter
			if (e.Key == Key.F2)
			{
				if (sender == this.eTransportMeansNationalityCode)
				{
					linkCountryCode_Click(null, null);
					return;
				}
				if (sender == this.eTransportModeCode)
				{
					linkTS_Click(null, null);
					return;
				}
			}
			if(e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				(Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				return;
			}
		}

		private void eTransportIdentifier_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				// Enter on an empty identifier also steps back a layer via button1_Click before
				// the usual refresh and focus move.
				if(String.IsNullOrEmpty(eTransportIdentifier.Text))
				{
					button1_Click(null, null);
				}
				Utils.RefreshBinding(sender);
				(Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				return;
			}
		}

		private void bCopy21_Click(object sender, RoutedEventArgs e)
		{
			MessageBoxResult res = MessageBox.Show("Копировать данные в графу 21?","Внимание!",MessageBoxButton.YesNo,MessageBoxImage.Question);
			if(res == MessageBoxResult.Yes)
			{
				// Copying needs the main object to be a TD, and otherwise it stops silently. Rows
				// already in g21 are discarded, and only non-empty rows are copied, each as a new
				// TransportMeans owned by td.
				TD td = (this.DataSource as SaveObject).MainObject as TD;
				if (td == null) return;
				
				td.g21.List.Clear();
				td.g21.MethodTransport = DataSource.MethodTransport;
				td.g21.NameObject = DataSource.NameObject;
				td.g21.TransportModeCode = DataSource.TransportModeCode;
				foreach (TransportMeans p in DataSource.List)
				{
				    if (!p.IsEmpty)
				    {
				        TransportMeans np = new TransportMeans(td);
				        np.Country.Code = p.Country.Code;
				        np.Country.Name = p.Country.Name;
				        np.TransportIdentifier = p.TransportIdentifier;
				        np.fTransportKindCode = p.TransportKindCode;
				        np.fType = p.Type;
				        np.fTransportMarkCode = p.TransportMarkCode;
				        np.fMark = p.Mark;
				        np.TransportMeansNationalityCode = p.TransportMeansNationalityCode;
				        np.TransportSign = p.TransportSign;
				        np.VIN = p.VIN;
				        np.ActiveTransportIdentifier = p.ActiveTransportIdentifier;
				        td.g21.List.Add(np);
				    }
				}
			}
		
		}

		private void eTransportMeansNationalityCode_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
		}

		private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e) {
			if (e.Column.FieldName == "NumRow" && e.IsGetData) {
				// The row number is the row handle plus one, so the first row shows 1.
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}

		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			if(DataSource.List.Count > 0)
			{
				MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if(res == MessageBoxResult.Yes)
				{
					DataSource.List.Clear(); 
					// Like DataSourceChanged, this leaves one blank row instead of an empty list.
					DataSource.List.Add(new TransportMeans(((SaveObject)DataSource).MainObject));
					view.FocusedRow = DataSource.List[0];
				}
			}
		}

		private void eMethodTransport_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			if(eMethodTransport.SelectedIndex == -1)
			{
				DataSource.MethodTransport = "";
				return;
			}
			// This is the reverse of the load mapping: index 0 stores "1", and no selection stores
			// "".
			DataSource.MethodTransport = (eMethodTransport.SelectedIndex + 1).ToString();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// ClearEmpty runs when the control unloads, so blank rows added for editing are
			// dropped then.
			DataSource.ClearEmpty();
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			// If the file is missing an exception is thrown; otherwise Process.Start opens the
			// path.
			string path = Core.FileUtils.GetPath() + "Instructions\\TD.docx";
			if (!System.IO.File.Exists(path))
			{
				throw new Exception($"Не найден файл \"{path}\".");
			}
			else
			{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path));
			}
		}

		private void EMethodTransport_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Delete or Backspace clears the combo's EditValue.
			if (e.Key == Key.Delete || e.Key == Key.Back)
				(sender as ComboBoxEdit).EditValue = null;
		}

		private void linkTransportKindCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				// Unlike the other links, dictionary 58 gets no document date, and focus moves
				// only when a row is focused.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(58).Exec(view.FocusedRow);
				eTransportKindCode.Focus();
			}
		}

		private void linkTransportMarkCode_Click(object sender, RoutedEventArgs e)
		{
			if (view.FocusedRow != null)
			{
				DateTime dd = GTDService.GetDocumentDate(this.DataSource);
				// After the mark lookup the cursor jumps to the vehicle count editor.
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(59, dd).Exec(view.FocusedRow);
				eCountTS.Focus();
			}
		}
	}
}
