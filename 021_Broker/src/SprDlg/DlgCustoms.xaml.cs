/*
 * A dictionary picker window whose grid columns are built at runtime from attributes on the
 * dictionary's row type, and whose size comes from an attribute on the dictionary class. The user
 * picks a row with OK, a double-click or Enter. Text typed into the grid is sent to a search box
 * whose DataContext is the grid view. Load runs once, on whichever Loaded event fires first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses.Spr;
using BaseDict;
using DevExpress.Xpf.Grid;

namespace Broker.SprDlg {
	/// <summary>
	/// Interaction logic for DlgCustoms.xaml
	/// </summary>
	public partial class DlgCustoms : BaseDictWindow {
		private string filterBuffer = "";

		public DlgCustoms() {
			InitializeComponent();
		}
		public DlgCustoms(BaseDictionary aDict) : base(aDict) {
			fDict = aDict;
			InitializeComponent();
			view.ShowFilterPanelMode = ShowFilterPanelMode.ShowAlways;
			Title = fDict.Name;
			// Only non-inherited attributes are read and only the first one is used; Maximized
			// takes precedence, so Width and Height apply only to non-maximized windows.
			object[] attrs = aDict.GetType().GetCustomAttributes(typeof(DictionaryWindowAttribute), false);
			if (attrs != null && attrs.Length > 0) {
				DictionaryWindowAttribute window = (DictionaryWindowAttribute)attrs[0];
				if (window.Maximized) {
					WindowState = System.Windows.WindowState.Maximized;
				} else {
					Width = window.Width;
					Height = window.Height;
				}
			}
			// A temporary item is added and removed at once only to learn the concrete row type,
			// so the list must support AddNew.
			object newItem = aDict.List.AddNew();
			Type t = newItem.GetType();
			aDict.List.Remove(newItem);
			grid.ItemsSource = aDict.List;
			PropertyInfo[] props = t.GetProperties();
			// Columns declared in XAML are cleared only when at least one property carries the
			// column attribute; otherwise they stay as declared.
			bool first = true;
			foreach (PropertyInfo prop in props) {
				object[] p = prop.GetCustomAttributes(typeof(DictionaryGridColumnAttribute), false);
				if (p != null && p.Length > 0) {
					DictionaryGridColumnAttribute attr = (DictionaryGridColumnAttribute)p[0];
					if (first) {
						grid.Columns.Clear();
					}
					first = false;
					GridColumn gc = new GridColumn();
					gc.Header = attr.Name;
					gc.Width = attr.Width;
					gc.FieldName = prop.Name;
					gc.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
					gc.ReadOnly = true;
					// DateTime.MinValue is shown as an empty cell.
					if (prop.PropertyType == typeof(DateTime)) {
						var styleEdit = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
						styleEdit.NullValue = DateTime.MinValue;
						gc.EditSettings = styleEdit;
					}
					GridColumnEditor editor = attr.ColumnEditor;
					// When a DateTime property is also marked MultilineText, this assignment
					// replaces the date settings.
					if (editor == GridColumnEditor.MultilineText) {
						var styleEdit = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
						styleEdit.TextWrapping = TextWrapping.Wrap;
						gc.EditSettings = styleEdit;
					}
					gc.Visible = attr.DefaultVisible;
					// -1 keeps the grid's default position.
					if (attr.VisibleIndex != -1) {
						gc.VisibleIndex = attr.VisibleIndex;
					}
					if (attr.Sort != GridColumnSort.None) {
						gc.SortMode = DevExpress.XtraGrid.ColumnSortMode.Default;
						gc.SortOrder = (attr.Sort == GridColumnSort.Ascending) ? DevExpress.Data.ColumnSortOrder.Ascending : DevExpress.Data.ColumnSortOrder.Descending;
					}
					// StartsWith maps to Like; any other filter value keeps the grid's default
					// condition.
					switch (attr.ColumnFilter) {
						case GridColumnFilter.StartsWith:
							gc.AutoFilterCondition = DevExpress.Xpf.Grid.AutoFilterCondition.Like;
							break;
						case GridColumnFilter.Contains:
							gc.AutoFilterCondition = DevExpress.Xpf.Grid.AutoFilterCondition.Contains;
							break;
						case GridColumnFilter.Equals:
							gc.AutoFilterCondition = DevExpress.Xpf.Grid.AutoFilterCondition.Equals;
							break;
					}
					grid.Columns.Add(gc);
				}
			}
			// Preset filters are keyed by property name, and keys with no matching column are
			// skipped.
			foreach (KeyValuePair<string, string> kvp in fDict.ColumnFilters) {
				GridColumn col = grid.Columns[kvp.Key];
				if (col != null) {
					col.AutoFilterValue = kvp.Value;
				}
			}
			view.AllowEditing = false;
		}

		public override System.ComponentModel.IBindingList DataSource {
			get {
				return grid.ItemsSource as IBindingList;
			}
			set {
				grid.ItemsSource = value;
			}
		}

		public override object SelectedRow {
			get {
				return grid.GetFocusedRow();
			}
			set {
				// Values that are not sprCustomsRec are ignored, and the focus stays where it was.
				sprCustomsRec aRec = value as sprCustomsRec;
				if (aRec != null) {
					view.FocusedRow = aRec;
				}
			}
		}

		bool loaded = false;
		bool fIsModal;
		public override bool IsModal {
			get {
				return fIsModal;
			}
			set {
				fIsModal = value;
				// Because non-modal mode hides both buttons, the Enter and Escape handling in
				// view_PreviewKeyDown does nothing in that mode.
				if (fIsModal) {
					bOK.Visibility = Visibility.Visible;
					bCancel.Content = "Отмена";
				}
				else {

					bOK.Visibility = Visibility.Hidden;
					bCancel.Visibility = Visibility.Hidden;
					bCancel.Content = "Закрыть";
				}
			}
		}

		private void bOK_Click(object sender, RoutedEventArgs e) {
			// OK requires a focused row. OkClicked is raised before Close, while the window is
			// still open.
			if (grid.GetFocusedRow() == null) {
				System.Windows.MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			OnOkClicked(EventArgs.Empty);
			this.Close();
		}

		private void bCancel_Click(object sender, RoutedEventArgs e) {

			this.Close();
			DoNeedClosing();
		}

		private void view_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			// This goes through the same focused-row check as OK, even when the OK button is
			// hidden.
			bOK_Click(null, null);
		}


		private void DlgCustoms_Loaded(object sender, RoutedEventArgs e) {
			Load();
		}

		private void Load() {

			// Both the window and the view call Load on Loaded, so the flag makes the second call
			// do nothing.
			if (loaded) return;


			if (view.FocusedRow != null) {
				// force focus repaint, to prevent half-focused row
				object frow = view.FocusedRow;
				// The focus is moved forward and back, then restored to the original row.
				view.MoveNextRow();
				view.MovePrevRow();
				view.FocusedRow = frow;
			}

			grid.Focus();

			try {
				eSearchEdit.DataContext = view;
			}
			finally {
				// The flag is set in finally, so a failed binding is not retried on the next
				// Loaded.
				loaded = true;
			}
		}

		private void view_Loaded(object sender, RoutedEventArgs e) {
			Load();
		}

		void view_TextInput(object sender, TextCompositionEventArgs e) {
			// Backspace removes the last character of the search text, so "ab" becomes "a", and
			// empty text stays empty.
			if (e.Text == "\x8") { // backspace
				if (eSearchEdit?.Text?.Length > 0) {
					eSearchEdit.Text = eSearchEdit.Text.Substring(0, eSearchEdit.Text.Length - 1);
				}
				return;
			}

			string s = e.Text;
			// Characters below code 32 are dropped.
			if (eSearchEdit?.Text != null && !String.IsNullOrEmpty(s) && s[0] >= 32) { // ignore control chars
				eSearchEdit.Text += s;
			}
		}

		private void view_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) { // enter
				// Enter and Escape act only when the matching button is visible.
				if (bOK.Visibility == Visibility.Visible) {
					bOK_Click(null, null);
					return;
				}
			}

			if (e.Key == Key.Escape) { // escape
				if (bCancel.Visibility == Visibility.Visible) {
					bCancel_Click(null, null);
					return;
				}
			}

		}
	}
}
