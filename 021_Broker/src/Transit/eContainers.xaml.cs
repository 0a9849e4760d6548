/*
 * A WPF user control that edits the container rows of a Containers object passed in through the
 * DataSource dependency property. When DataSource changes, a callback makes sure ContainerInfo has
 * at least one row, binds the grid to it and focuses the first row. Add, delete and delete-all
 * keep that rule by adding a blank ContainerInfo whenever the list would become empty. The Enter
 * key moves focus between fields, and pressing it while the container number is empty also closes
 * the control through the LayerManager in Tag. On unload, the data's ClearEmpty is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using CommonControl;
using BrokerDataClasses;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eContainers.xaml
	/// </summary>
	
	public partial class  eContainers :  UserControl
	{
		/// <summary>
		/// Registered with DataSourceChanged as its change callback.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;

		static  eContainers()
		{
		    PropertyMetadata metadata = new PropertyMetadata(  DataSourceChanged);


		    DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Containers),
		        typeof(eContainers), metadata);
		}

		public Containers DataSource
		{
		    get { return GetValue(DataSourceProperty) as Containers; }
		    set { SetValue(DataSourceProperty, value); }
		}

		public  eContainers()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Acts only when a grid row is focused, and runs the ContainerTypes dictionary against the
		/// whole DataSource rather than the focused row.
		/// </summary>
		private void linkContainerTypeCode_Click(object sender, RoutedEventArgs e)
		{
			if (grid.GetFocusedRow() != null)
			{
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(DictTypes.ContainerTypes).Exec(this.DataSource, null);
			}
		}

		/// <summary>
		/// Null and non-Containers values throw. The blank row is added before the grid receives
		/// the list, so ContainerInfo[0] is valid when it is focused.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				throw new Exception("eContainers.DataSource не может быть null.");
			}

			eContainers this_ = (eContainers)sender;
			if (e.NewValue is Containers)
			{
				Containers data = (Containers)e.NewValue;
				if (data.ContainerInfo.Count == 0)
				{
					ContainerInfo information = new ContainerInfo(data.MainObject);
					data.ContainerInfo.Add(information);
				}

				this_.grid.ItemsSource = data.ContainerInfo;

				// выбираем запись без установки фокуса
				this_.grid.View.FocusedRow = data.ContainerInfo[0];
			}
			else
			{
				throw new Exception("eContainers.DataSource не поддерживает тип данных \"" +
									e.NewValue.GetType().FullName + "\"");
			}
		}

		/// <summary>
		/// Adds a blank row tied to MainObject; keyboard focus moves to eContainerNumber before the
		/// new row is selected in the grid.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			ContainerInfo information = new ContainerInfo((BrokerSaveObject)DataSource.MainObject);
			DataSource.ContainerInfo.Add(information);
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eContainerNumber);
			this.grid.View.FocusedRow = information;
		}

		/// <summary>
		/// Needs a focused row. After a confirmed removal, an emptied list gets a fresh blank row,
		/// which is then focused.
		/// </summary>
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			ContainerInfo information = (grid.GetFocusedRow() as ContainerInfo);
			if (information == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DataSource.ContainerInfo.Remove(information);
				if (DataSource.ContainerInfo.Count == 0)
				{
					DataSource.ContainerInfo.Add(new ContainerInfo(DataSource.MainObject));
					view.FocusedRow = DataSource.ContainerInfo[0];
				}
			}
		}

		/// <summary>
		/// Requires a focused row before asking; after confirmation exactly one blank row remains
		/// and is focused.
		/// </summary>
		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			ContainerInfo information = (grid.GetFocusedRow() as ContainerInfo);
			if (information == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DataSource.ContainerInfo.Clear();
				DataSource.ContainerInfo.Add(new ContainerInfo(DataSource.MainObject));
				view.FocusedRow = DataSource.ContainerInfo[0];
			}
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}

		/// <summary>
		/// On Enter with an empty eContainerNumber, the control is closed through button1_Click,
		/// but focus still moves on and the key is still handled.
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
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}

		/// <summary>
		/// On Enter, passes the sender to Utils.RefreshBinding and moves focus to the next field;
		/// other keys pass through.
		/// </summary>
		private void eContainerQuantity_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Shows a 1-based row number taken from the grid row handle, so the first displayed row
		/// reads 1.
		/// </summary>
		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
			{
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}

		/// <summary>
		/// Calls ClearEmpty on the data when the control is unloaded; DataSource must already be
		/// set by then.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			DataSource.ClearEmpty();
		}
	}
}
