/*
 * A grid editor for a list of packing-information rows that is supplied through the DataSource
 * dependency property. Assigning DataSource binds the list to the grid and seeds a blank row when
 * it is empty; the add and delete buttons keep at least one row present, and unloading strips rows
 * that report IsEmpty. Keyboard handling makes Enter move forward and Shift+Enter move back, and
 * F2 opens the packing-view lookup. The description editor's letter casing follows the shared
 * print setting, which the control subscribes to on construction and leaves on unload.
 */
using System;
using BrokerDataClasses;
using Sector.Core;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Collections.Generic;
using BrokerDataClasses.Service;
using System.ComponentModel;

namespace Broker.GTD
{
	public partial class GoodsPackInfo : UserControl
	{
		public GoodsPackInfo()
		{
			this.InitializeComponent();
			// The shared print property holds a reference to this control through the handler
			// until UserControl_Unloaded removes it.
			AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
			SetCharacterCasing();
		}

		private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to AllowLowerCase re-applies the casing; other print-property changes
			// are ignored.
			if (e.PropertyName == "AllowLowerCase")
			{
				SetCharacterCasing();
			}
		}

		private void SetCharacterCasing()
		{
			// Only the description editor takes the casing; the other fields keep their own.
			System.Windows.Controls.CharacterCasing charCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
			ePalleteDescription.CharacterCasing = charCasing; 
		}

		public bool IsKolEnabled
		{
			set { ePackingQuantity.IsEnabled = value; }
		}

		public bool IsDescrioptionEnabled
		{
			set { ePalleteDescription.IsEnabled = value; }
		}

		#region dependency property

		public static readonly DependencyProperty DataSourceProperty;

		/// <summary>
		/// Registering with DataSourceChanged as callback runs its checks on every assignment,
		/// whether from code or a binding.
		/// </summary>
		static GoodsPackInfo()
		{
			PropertyMetadata metadata = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
			DataSourceProperty = DependencyProperty.Register("DataSource",
				typeof(BindingList<PackingInformation>), typeof(GoodsPackInfo), metadata);
		}

		public BindingList<PackingInformation> DataSource
		{
			get { return GetValue(DataSourceProperty) as BindingList<PackingInformation>; }
			set { SetValue(DataSourceProperty, value); }
		}


		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Null is rejected, so handlers that read DataSource after a successful assignment
			// always see a list.
			if (e.NewValue == null)
				throw new Exception("GoodsPackInfo.DataSource не может быть null.");

			GoodsPackInfo gpackinfo = sender as GoodsPackInfo;
			if (e.NewValue is BindingList<PackingInformation>)
			{
				var collection = e.NewValue as BindingList<PackingInformation>;
				gpackinfo.grid.ItemsSource = collection;
				// An empty list gets one blank row, focused, so the grid always offers a row to
				// type into.
				if (collection.Count == 0)
				{
					PackingInformation pai = new PackingInformation(null);
                    collection.Add(pai);
					gpackinfo.grid.View.FocusedRow = pai;
				}
			}
			else
				throw new Exception("eGoodsPacking.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}

		#endregion dependency property

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// F2 opens the lookup only while the packing-view editor raised the event.
			if (e.Key == System.Windows.Input.Key.F2 && sender == ePackingView)
			{
				linkPackingView_Click(null, null);
				return;
			}

			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Pushes the sender's current text into its source before focus leaves it.
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
					return;
				}
			}

			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				// Enter on an empty packing-view field closes this layer instead of moving on.
				if (sender == ePackingView && string.IsNullOrEmpty(ePackingView.Text))
				{
					button1_Click(null, null);
					return;
				}
				else
				{
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Tag must hold the LayerManager; this control's Z index identifies the layer to remove.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).BackLayer((int)Canvas.GetZIndex(this));
			(this.Tag as LayerManager).LastLayerTypeName = "";
		}

		private void linkPackingView_Click(object sender, RoutedEventArgs e)
		{
			if (grid.View.FocusedRow != null)
			{
				// The date defaults to now and is replaced by the document date of an
				// eGoodsPacking sibling on the same Canvas, if one exists.
				DateTime dt = DateTime.Now;
				var pnl = this.Parent as Canvas;
				if(pnl != null)
				{
					var dg = pnl.Children.OfType<eGoodsPacking>().FirstOrDefault();
					if (dg != null)
					{
						dt = GTDService.GetDocumentDate(dg.DataSource);
					}
				}

				// The dictionary is picked by name and date and applied to the focused row; focus
				// then returns to the packing-view editor.
				AppData.Dictionarys.GetDictionary("PackingViews", dt).Exec(grid.View.FocusedRow);
				ePackingView.Focus();
			}
		}

		private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			linkPackingView_Click(null, null);
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			var newRow = new PackingInformation(null);
			DataSource.Add(newRow);
			view.FocusedRow = newRow;
			// Keyboard focus goes to the packing-view editor so the new row can be typed into at
			// once.
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePackingView);
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			var selectedRecord = grid.GetFocusedRow() as PackingInformation;
			// Without a focused row a message is shown and nothing is deleted.
			if (selectedRecord == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			var result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", 
				MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DataSource.Remove(selectedRecord);
				// Removing the last row adds a blank one, keeping the at-least-one-row rule.
				if (DataSource.Count == 0)
				{
					DataSource.Add(new PackingInformation(null));
					view.FocusedRow = DataSource[0];
				}
			}
		}

		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			// With no rows there is nothing to confirm, so no prompt appears.
			if (DataSource.Count > 0)
			{
				var result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!",
				MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					DataSource.Clear();
					DataSource.Add(new PackingInformation(null));
					view.FocusedRow = DataSource[0];
				}
			}
		}

		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
			{
				// Row handle plus one gives a 1-based number; list index 0 with handle 0 shows 1.
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
			int i = 0;
			var dataSource = this.DataSource;
			// The index advances only when no row was removed, because RemoveAt shifts later rows
			// down; with [empty, empty, filled], i stays 0 for two removals, then advances past
			// the filled row.
			while(i < dataSource.Count)
			{
				if(dataSource[i].IsEmpty)
				{
					dataSource.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}
	}
}
