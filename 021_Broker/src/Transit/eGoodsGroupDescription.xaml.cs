/*
 * A WPF user control that edits a goods group description: a grid of goods-information rows plus a
 * goods description text that is bound two-way to the data. Setting DataSource does all the
 * wiring: it binds the description editor, gives the grid the row list, adds a row if the list is
 * empty and focuses the first row. The add and delete buttons change DataSource.List, always leave
 * at least one row, and refill five suggestion combo boxes from the values already entered in the
 * rows. Enter and Shift+Enter refresh the sender's binding and move focus forward or back. On
 * unload, the last row is saved into the goods info order looked up for the goods' g33_1 code.
 */
using BrokerDataClasses;
using BrokerDataClasses.Transit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Broker.Transit
{
	/// <summary>
	/// Interaction logic for eGoodsGroupDescription.xaml
	/// </summary>
	public partial class eGoodsGroupDescription : UserControl
	{
		/// <summary>
		/// Registered in the static constructor with DataSourceChanged as its callback, so every
		/// assignment passes through that validation and setup.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;
		static eGoodsGroupDescription()
		{

			// No default value is given, so the default is null and the callback runs only when
			// the value actually changes.
			PropertyMetadata p = new PropertyMetadata(DataSourceChanged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsGroupDescription), typeof(eGoodsGroupDescription), p);
		}
		public BrokerDataClasses.GoodsGroupDescription DataSource
		{
			get { return GetValue(DataSourceProperty) as BrokerDataClasses.GoodsGroupDescription; }
			set { SetValue(DataSourceProperty, value); }
		}
		/// <summary>
		/// A null new value throws. The static ListChanged handler is detached from the old list
		/// before it is attached to the new one, so a replaced list stops notifying.
		/// </summary>
		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
				throw new Exception("eGoodsGroupDescription.DataSource не может быть null.");

			if (e.OldValue is BrokerDataClasses.GoodsGroupDescription)
				((BrokerDataClasses.GoodsGroupDescription)e.OldValue).List.ListChanged -= List_ListChanged;

			eGoodsGroupDescription gg = (eGoodsGroupDescription)sender;
			if (e.NewValue is BrokerDataClasses.GoodsGroupDescription)
			{
				BrokerDataClasses.GoodsGroupDescription v = (BrokerDataClasses.GoodsGroupDescription)e.NewValue;
				v.List.ListChanged += List_ListChanged;
				Binding b;
				// TwoWay binding, so text typed into eGoodsDescription is written back to
				// GoodsDescription on the new data object.
				b = new Binding(); b.Source = v; b.Mode = BindingMode.TwoWay; b.Path = new PropertyPath("GoodsDescription");
				gg.eGoodsDescription.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);
				gg.grid.ItemsSource = v.List;
				// Ensures at least one row, so that List[0] exists for the focus line below. The
				// row is created from v.MainObject, the same way bAdd_Click creates rows.
				if (v.List.Count == 0)
				{
					GoodsGroupInformation ggi = new GoodsGroupInformation(v.MainObject);
					v.List.Add(ggi);
				}
				gg.grid.View.FocusedRow = v.List[0];
			}
			else
				throw new Exception("eGoodsGroupDescription.DataSource не поддерживает типданных \"" + e.NewValue.GetType().FullName + "\"");
		}
		private static void List_ListChanged(object sender, ListChangedEventArgs e)
		{
		}
		public eGoodsGroupDescription()
		{
			InitializeComponent();
			// Makes DateTime.MinValue the null value of the date editor.
			dateEdit1.NullValue = DateTime.MinValue;
		}
		/// <summary>
		/// Maps a display position to a panel. Index 0 is always the goods name panel. Otherwise
		/// the first gio field, in the order checked here, whose number equals index wins. For
		/// example, with TradeMark == 3 and no earlier field equal to 3, index 3 returns
		/// pnlTradeMark. If nothing matches, it returns null.
		/// </summary>
		private System.Windows.Controls.Canvas GetPanel(int index, GoodsInfoOrder gio)
		{
			if (index == 0)
				return pnlGoodsName;
			if (gio.Manufacturer == index)
				return pnlManufacturer;
			if (gio.GoodsModel == index)
				return pnlGoodsModel;
			if (gio.TradeMark == index)
				return pnlTradeMark;
			if (gio.GoodsMark == index)
				return pnlGoodsMark;
			if (gio.GoodsMarking == index)
				return pnlGoodsMarking;
			if (gio.GoodsStandard == index)
				return pnlGoodsStandard;
			if (gio.GoodsSort == index)
				return pnlGoodsSort;
			if (gio.WoodSortiment == index)
				return pnlWoodSortiment;
			if (gio.Dimensions == index)
				return pnlDimensions;
			if (gio.Quantity == index)
				return pnlQuantity;
			if (gio.WoodKind == index)
				return pnlWoodKind;

			return null;
		}
		private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			// Fills the unbound NumRow column, on get requests only, with a 1-based number from
			// the row handle: handle 0 shows 1.
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
		}
		/// <summary>
		/// Rebuilds the combo's items from the distinct trimmed values of the named property across
		/// all rows, compared case-insensitively, keeping the first spelling seen. For example,
		/// rows "abc ", "ABC" and "x" give the items "abc" and "x". Throws if a row's type lacks
		/// the property. The template's text box is also switched to upper-case input when it can
		/// be found.
		/// </summary>
		private static void UpdateComboBox(ComboBox combo, string property, BrokerDataClasses.GoodsGroupDescription data)
		{
			TextBox t = combo.Template.FindName("PART_EditableTextBox", combo) as TextBox;
			if (t != null) t.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;

			combo.Items.Clear();
			for (int i = 0; i < data.List.Count; i++)
			{
				System.Reflection.PropertyInfo pi = data.List[i].GetType().GetProperty(property);
				if (pi == null)
					throw new Exception("Не найдено свойство \"" + property + "\"");

				string val = pi.GetValue(data.List[i], null) as string;
				// Null, empty and whitespace-only values are skipped and never become items.
				if (!String.IsNullOrEmpty(val) && val.Trim() != "")
				{
					val = val.Trim();
					bool flag = false;
					for (int j = 0; j < combo.Items.Count; j++)
					{
						string s = combo.Items[j].ToString();
						if (s != null && s.ToUpper() == val.ToUpper())
						{
							flag = true;
							break;
						}
					}
					if (!flag)
						combo.Items.Add(val);
				}
			}
		}
		/// <summary>
		/// The PART_EditableTextBox exists only once the template is applied, which is why
		/// upper-case input is set here on Loaded for each of the five editable combos.
		/// </summary>
		private void g_Loaded(object sender, RoutedEventArgs e)
		{
			if (sender == eGoodsName)
			{
				TextBox t = eGoodsName.Template.FindName("PART_EditableTextBox", eGoodsName) as TextBox;
				if (t != null) t.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
			}
			else if (sender == eManufacturer)
			{
				TextBox t = eManufacturer.Template.FindName("PART_EditableTextBox", eManufacturer) as TextBox;
				if (t != null) t.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
			}
			else if (sender == eTradeMark)
			{
				TextBox t = eTradeMark.Template.FindName("PART_EditableTextBox", eTradeMark) as TextBox;
				if (t != null) t.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
			}
			else if (sender == eGoodsMark)
			{
				TextBox t = eGoodsMark.Template.FindName("PART_EditableTextBox", eGoodsMark) as TextBox;
				if (t != null) t.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
			}
			else if (sender == eGoodsModel)
			{
				TextBox t = eGoodsModel.Template.FindName("PART_EditableTextBox", eGoodsModel) as TextBox;
				if (t != null) t.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
			}
		}
		/// <summary>
		/// Refreshes the suggestion lists of the five combos from the current rows; called after
		/// every add or delete.
		/// </summary>
		private void DoUpdateComboBoxs()
		{
			UpdateComboBox(eGoodsName, "GoodsName", DataSource);
			UpdateComboBox(eManufacturer, "Manufacturer", DataSource);
			UpdateComboBox(eTradeMark, "TradeMark", DataSource);
			UpdateComboBox(eGoodsMark, "GoodsMark", DataSource);
			UpdateComboBox(eGoodsModel, "GoodsModel", DataSource);
		}
		/// <summary>
		/// Appends a blank row tied to the same MainObject, focuses it in the grid, moves keyboard
		/// focus to the goods name editor and then refreshes the suggestions.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.GoodsGroupInformation ggi = new GoodsGroupInformation(DataSource.MainObject);
			DataSource.List.Add(ggi);
			view.FocusedRow = ggi;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eGoodsName);
			DoUpdateComboBoxs();
		}
		/// <summary>
		/// Deletes the focused row after confirmation. If that leaves the list empty, a blank row
		/// is added and focused so the grid always has a row.
		/// </summary>
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.GoodsGroupInformation ggi = grid.GetFocusedRow() as BrokerDataClasses.GoodsGroupInformation;
			if (ggi == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (r == MessageBoxResult.Yes)
			{
				DataSource.List.Remove(ggi);
				if (DataSource.List.Count == 0)
				{
					DataSource.List.Add(new GoodsGroupInformation(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}
				DoUpdateComboBoxs();
			}
		}
		/// <summary>
		/// Asks for confirmation only when rows exist. It then clears every row and leaves a single
		/// blank, focused row.
		/// </summary>
		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.GoodsGroupInformation ggi = grid.GetFocusedRow() as BrokerDataClasses.GoodsGroupInformation;
			if (DataSource.List.Count > 0)
			{
				MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (r == MessageBoxResult.Yes)
				{
					DataSource.List.Clear();
					DataSource.List.Add(new GoodsGroupInformation(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
					DoUpdateComboBoxs();
				}
			}
		}
		/// <summary>
		/// Closes the control. A focused row with an empty GoodsName is dropped first. The
		/// LayerManager kept in Tag is then asked to go back from this control's z-index, so Tag
		/// must hold a LayerManager.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.GoodsGroupInformation ggi = grid.View.FocusedRow as BrokerDataClasses.GoodsGroupInformation;
			if (ggi != null)
				if (String.IsNullOrEmpty(ggi.GoodsName))
					DataSource.List.Remove(ggi);

			(this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}
		/// <summary>
		/// Opens a dictionary lookup on the focused row's Unit, choosing the dictionary by the
		/// gA.Date of the TD that owns DataSource.MainObject. MainObject.MainObject must therefore
		/// be a TD. Does nothing when no row is focused.
		/// </summary>
		private void linkCodeEdIzm_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.GoodsGroupInformation ggi = grid.GetFocusedRow() as BrokerDataClasses.GoodsGroupInformation;
			if (ggi != null)
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, (DataSource.MainObject.MainObject as BrokerDataClasses.Transit.TD).gA.Date).Exec(ggi.Unit, null);
		}
		/// <summary>
		/// Each panel's Loaded handler stores its sender in the matching field and calls
		/// SortControls with the goods' g33_1 code. DataSource.MainObject must be a TDGoody.
		/// </summary>
		private void pnlGoodsName_Loaded(object sender, RoutedEventArgs e)
		{
			pnlGoodsName = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlTradeMark_Loaded(object sender, RoutedEventArgs e)
		{
			pnlTradeMark = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlGoodsMark_Loaded(object sender, RoutedEventArgs e)
		{
			pnlGoodsMark = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlGoodsMarking_Loaded(object sender, RoutedEventArgs e)
		{
			pnlGoodsMarking = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlGoodsStandard_Loaded(object sender, RoutedEventArgs e)
		{
			pnlGoodsStandard = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlGoodsSort_Loaded(object sender, RoutedEventArgs e)
		{
			pnlGoodsSort = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlWoodSortiment_Loaded(object sender, RoutedEventArgs e)
		{
			pnlWoodSortiment = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlWoodKind_Loaded(object sender, RoutedEventArgs e)
		{
			pnlWoodKind = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlDimensions_Loaded(object sender, RoutedEventArgs e)
		{
			pnlDimensions = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlQuantity_Loaded(object sender, RoutedEventArgs e)
		{
			pnlQuantity = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void pnlManufacturer_Loaded(object sender, RoutedEventArgs e)
		{
			pnlManufacturer = (System.Windows.Controls.Canvas)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}
		private void UserControl_Initialized(object sender, EventArgs e)
		{
		}
		private void grid1_Loaded(object sender, RoutedEventArgs e)
		{
			// Same pattern as the panel handlers, for the gridDef grid.
			gridDef = (Grid)sender;
			SortControls(((TDGoody)DataSource.MainObject).g33_1);
		}
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}
		/// <summary>
		/// Saves only when rows exist and the g33_1 code is non-empty. The last row in the list is
		/// what gets stored into that code's goods info order.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			string tnved = ((TDGoody)DataSource.MainObject).g33_1;
			if (DataSource.List.Count > 0 && !String.IsNullOrEmpty(tnved))
			{
				GoodsInfoOrder gio = AppData.TnvedGoodsInfoOrder.GetGoodsInfoOrder(tnved);
				gio.Save(DataSource.List[DataSource.List.Count - 1]);
			}
		}
		public void SortControls(string tnved)
		{
		}

		/// <summary>
		/// Shared KeyDown handler. Shift+Enter refreshes the sender's binding and moves focus back,
		/// then returns so the plain Enter branch below does not also run. Enter alone moves focus
		/// forward. F2 on the unit code or name field opens the unit lookup.
		/// </summary>
		private void ClassKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
				if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Refreshing the binding before focus leaves makes sure the typed value
					// reaches the source object.
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
					return;
				}
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
			if (e.Key == Key.F2)
				if (sender == eCodeEdIzm || sender == eNameEdIzm)
					linkCodeEdIzm_Click(null, null);
		}

		/// <summary>
		/// Same Enter and Shift+Enter navigation, plus one extra case. When Enter is pressed with
		/// an empty goods name and the focused row's GoodsName is empty, that row is removed and
		/// Button_Click closes the control, before focus still moves forward.
		/// </summary>
		private void eGoodsName_KeyDown_1(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
				if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
				{
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
					return;
				}
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				if (String.IsNullOrEmpty(eGoodsName.Text))
				{
					BrokerDataClasses.GoodsGroupInformation ggi = grid.View.FocusedRow as BrokerDataClasses.GoodsGroupInformation;
					if (ggi != null)
						if (String.IsNullOrEmpty(ggi.GoodsName))
						{
							DataSource.List.Remove(ggi);
							Button_Click(null, null);
						}
				}
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}
		/// <summary>
		/// Double-clicking the unit code or name field opens the same unit lookup as F2.
		/// </summary>
		private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (sender == eCodeEdIzm || sender == eNameEdIzm)
				linkCodeEdIzm_Click(null, null);
		}
		/// <summary>
		/// Enter with a quantity filled in but no unit code first opens the unit lookup, then moves
		/// focus forward. This handler does not treat Shift+Enter separately.
		/// </summary>
		private void ClassKeyDown_1(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				if (!String.IsNullOrEmpty(eQuantity.Text) && String.IsNullOrEmpty(eCodeEdIzm.Text))
					linkCodeEdIzm_Click(null, null);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}
	}
}
