/*
 * A WPF user control that edits a Containers object: a quantity field and a type field bound
 * two-way to it, plus a grid of its ContainerInfo rows. Assigning DataSource runs the static
 * DataSourceChanged callback, which wires the bindings and makes sure the grid holds at least one
 * row. The add, delete and delete-all handlers keep the list from staying empty. The constructor
 * subscribes to the shared PrintProperty to keep the container number editor's character casing
 * current, and Unloaded removes that subscription and calls ClearEmpty on the data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Sector.Core;
using BrokerDataClasses;
using BrokerDataClasses.Service;

namespace Broker.GTD
{
	/// <summary>
	/// Interaction logic for eContainers.xaml
	/// </summary>
	public partial class eContainers : UserControl
	{
		/// <summary>
		/// Registered once in the static constructor with DataSourceChanged as its change callback,
		/// so every assignment to DataSource rebinds the editors and the grid.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;


		public eContainers()
		{
			InitializeComponent();

			// The handler stays attached to the shared PrintProperty object until
			// UserControl_Unloaded detaches it; without that, the shared object would keep this
			// control reachable.
			AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
			SetCharacterCasing();
		}

		private void PrintProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a change of AllowLowerCase re-applies casing; every other property change is
			// ignored.
			if (e.PropertyName == "AllowLowerCase")
			{
				SetCharacterCasing();
			}
		}

		private void SetCharacterCasing()
		{
			// Only the container number editor follows the print setting; the other editors keep
			// their own casing.
			System.Windows.Controls.CharacterCasing cc = AppData.Properties.PrintProperty.GetCharacterCasing();
			eContainerNumber.CharacterCasing = cc;
		}

		#region ИСТОЧНИК ДАННЫХ

		/// <summary>
		/// The static constructor runs once, before the first instance, so the property exists
		/// before any XAML or code sets it.
		/// </summary>
		static eContainers()
		{
			PropertyMetadata properyMetadata = new PropertyMetadata(
				new PropertyChangedCallback(DataSourceChanged));

			//зарегистрируем наше свойство
			DataSourceProperty = DependencyProperty.Register(
				"DataSource",//название свойства
				typeof(BrokerDataClasses.Containers),//тип элемента
				typeof(eContainers),//тип владельца
				properyMetadata//метаданные
				);
		}
		/// <summary>
		/// Основной источник данных для формы.
		/// </summary>
		public BrokerDataClasses.Containers DataSource
		{
			// The "as" cast returns null if a value of another type is stored, although
			// DataSourceChanged throws for such values.
			get { return GetValue(DataSourceProperty) as BrokerDataClasses.Containers; }
			set { this.SetValue(DataSourceProperty, value); }
		}

		
		#endregion
		#region СПРАВОЧНИКИ
		private void linkContainerTypeCode_Click(object sender, RoutedEventArgs e)
		{
			// The dictionary opens only when the grid has a focused row; focus goes back to the
			// type editor either way.
			if (grid.GetFocusedRow() != null)
			{
				// The document date selects the dictionary valid on that date, and Exec receives
				// the whole Containers object rather than the editor.
				DateTime dt = GTDService.GetDocumentDate(DataSource);
				var d = AppData.Dictionarys.GetDictionary(SprTypes.ContainerTypes, dt);
				d.Exec(DataSource);
			}
			eContainerType.Focus();
		}
		#endregion
		#region Обработчики

		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Null is rejected with an exception, so once DataSource is set it cannot be cleared.
			if (e.NewValue == null)
				throw new Exception("eContainers.DataSource не может быть null.");
			eContainers cntrl = (eContainers)sender;
			if (e.NewValue is BrokerDataClasses.Containers)//если тип аргумента подходит
			{
				BrokerDataClasses.Containers data = (BrokerDataClasses.Containers)e.NewValue;
				// Bindings are rebuilt against the new object on each assignment, replacing those
				// of the previous one.
				Binding bind = new Binding("ContainerQuantity");
				bind.Source = data;
				bind.Mode = BindingMode.TwoWay;
				cntrl.eContainerQuantity.SetBinding(CommonControl.NumericEdit.EditValueProperty, bind);

				bind = new Binding("ContainerType");
				bind.Source = data;
				bind.Mode = BindingMode.TwoWay;
				cntrl.eContainerType.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, bind);
				// A blank row is added to an empty list so that index 0 below always exists for
				// focusing.
				if (data.ContainerInfo.Count == 0)
				{
					ContainerInfo cii = new ContainerInfo(data.MainObject);
					data.ContainerInfo.Add(cii);
				}

				cntrl.grid.ItemsSource = data.ContainerInfo;
				cntrl.grid.View.FocusedRow = data.ContainerInfo[0];
			}
			else
				throw new Exception("eContainers.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}
		#endregion
		
		/// <summary>
		/// The new row is focused and keyboard focus moves to the container number editor, so
		/// typing starts on the new row.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			ContainerInfo ci = new ContainerInfo((BrokerSaveObject)DataSource.MainObject);
			DataSource.ContainerInfo.Add(ci);
			FocusManager.SetFocusedElement(  FocusManager.GetFocusScope(this), eContainerNumber);
			
			grid.View.FocusedRow = ci;
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			ContainerInfo ci = grid.GetFocusedRow() as ContainerInfo;
			if (ci == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult rezult = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (rezult == MessageBoxResult.Yes)
			{
				DataSource.ContainerInfo.Remove(ci);
				// Deleting the last row leaves a fresh blank row, the same rule DataSourceChanged
				// keeps.
				if (DataSource.ContainerInfo.Count == 0)
				{
					ContainerInfo cii = new ContainerInfo(DataSource.MainObject);
					DataSource.ContainerInfo.Add(cii);
					view.FocusedRow = DataSource.ContainerInfo[0];
				}
			}
		}

		private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (sender == eContainerType)
			{
				linkContainerTypeCode_Click(null, null);
			}
		}

		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			// A focused row is required here even though every row is removed.
			ContainerInfo ci = grid.GetFocusedRow() as ContainerInfo;
			if (ci == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult rezult = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (rezult == MessageBoxResult.Yes)
			{
				// After Clear a single blank row is added and focused, so the grid never stays
				// empty.
				DataSource.ContainerInfo.Clear();
				ContainerInfo ci1 = new ContainerInfo(DataSource.MainObject);
				DataSource.ContainerInfo.Add(ci1);
				view.FocusedRow = DataSource.ContainerInfo[0];
			}
		}

		/// <summary>
		/// Returns to the previous layer through the LayerManager stored in Tag, identified by this
		/// control's Z index, and resets LastLayerTypeName.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
			(this.Tag as LayerManager).LastLayerTypeName = "";
		}

		/// <summary>
		/// On Enter, an empty container number closes the layer first; RefreshBinding then pushes
		/// the edited value and focus moves to the next element.
		/// </summary>
		private void ClassKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				if (string.IsNullOrEmpty(this.eContainerNumber.Text))
				{
					button1_Click(null, null);
				}
				Utils.RefreshBinding(sender);
				(Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same Enter handling without closing the layer; since this handler also serves the type
		/// editor, F2 there opens the container type dictionary.
		/// </summary>
		private void eContainerQuantity_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				(Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
			if (sender == eContainerType)
			{
				if (e.Key == Key.F2)
				{
					linkContainerTypeCode_Click(null, null);
				}
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
			{
				// Row numbers come from the grid's row handle plus one, so the row with handle 0
				// shows 1 and follows the grid's display order.
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
			// ClearEmpty runs when the control leaves the visual tree, after the casing
			// subscription is removed.
			DataSource.ClearEmpty();
		}

		private void bImportExcel_Click(object sender, RoutedEventArgs e)
		{
			bool? result = ExcelImportDlg.ShowExcelImportDialog(DataSource.ContainerInfo, DataSource.MainObject);
			// Only an explicit true from the dialog raises the change notification; false and null
			// leave it unraised.
			if (result == true)
			{
				DataSource.DoPropertyChanged(nameof(DataSource.ContainerInfo));
			}
		}
	}
}
