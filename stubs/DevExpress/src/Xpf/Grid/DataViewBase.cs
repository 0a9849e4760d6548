// Stand-in for DevExpress.Xpf.Grid.DataViewBase: shows a GridControl's rows in a WPF DataGrid,
// filtered by SearchString and the columns' AutoFilterValue, sorted by the columns' SortOrder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
	public partial class DataViewBase : ContentControl
	{
		public static readonly DependencyProperty FocusedRowProperty = DependencyProperty.Register("FocusedRow", typeof(object), typeof(DataViewBase),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataViewBase)d).OnFocusedRowChanged(e.OldValue, e.NewValue)));

		public static readonly DependencyProperty SearchStringProperty = DependencyProperty.Register("SearchString", typeof(string), typeof(DataViewBase),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataViewBase)d).Refresh()));

		private readonly DataGrid fDataGrid;
		private List<object> fRows = new List<object>();
		private bool fAllowEditing = true;
		private bool fSelecting;

		public DataViewBase()
		{
			fDataGrid = new DataGrid
			{
				AutoGenerateColumns = false,
				CanUserAddRows = false,
				CanUserDeleteRows = false,
				SelectionMode = DataGridSelectionMode.Single,
				HeadersVisibility = DataGridHeadersVisibility.Column
			};
			fDataGrid.SelectionChanged += delegate
			{
				if (!fSelecting)
				{
					FocusedRow = fDataGrid.SelectedItem;
				}
			};
			Content = fDataGrid;
		}

		public event FocusedRowChangedEventHandler FocusedRowChanged;

		public GridControl Grid { get; internal set; }

		public object FocusedRow
		{
			get { return GetValue(FocusedRowProperty); }
			set { SetValue(FocusedRowProperty, value); }
		}

		/// <summary>
		/// The position of the focused row among the shown rows; -1 when no row is focused.
		/// </summary>
		public int FocusedRowHandle
		{
			// With no focused row this gives -1, where DevExpress gives its InvalidRowHandle
			// constant.
			get { return FocusedRow == null ? -1 : fRows.IndexOf(FocusedRow); }
			set { FocusedRow = GetRowByHandle(value); }
		}

		private System.Windows.Controls.DataTemplateSelector fDataRowTemplateSelector;

		/// <summary>
		/// Picks a template shown under the selected row; the selector gets the row as RowData with its handle.
		/// </summary>
		public System.Windows.Controls.DataTemplateSelector DataRowTemplateSelector
		{
			get { return fDataRowTemplateSelector; }
			set
			{
				fDataRowTemplateSelector = value;
				fDataGrid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
				fDataGrid.RowDetailsTemplateSelector = value == null ? null : new RowDataTemplateSelector(this, value);
			}
		}

		private class RowDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
		{
			private readonly DataViewBase fView;
			private readonly System.Windows.Controls.DataTemplateSelector fSelector;

			public RowDataTemplateSelector(DataViewBase view, System.Windows.Controls.DataTemplateSelector selector)
			{
				fView = view;
				fSelector = selector;
			}

			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				return fSelector.SelectTemplate(new RowData(item) { RowHandle = new RowHandle(fView.GetRowHandle(item)) }, container);
			}
		}

		/// <summary>
		/// The number of rows shown.
		/// </summary>
		internal int RowCount
		{
			get { return fRows.Count; }
		}

		/// <summary>
		/// The selected rows (the stand-in selects one row at a time: the focused one); a copy taken when read.
		/// </summary>
		public IList<object> SelectedRows
		{
			get { return fDataGrid.SelectedItems.Cast<object>().ToList().AsReadOnly(); }
		}

		/// <summary>
		/// Row or Cell: several rows can be selected (with Ctrl and Shift); None: one row.
		/// </summary>
		public MultiSelectMode MultiSelectMode
		{
			get { return fDataGrid.SelectionMode == DataGridSelectionMode.Single ? MultiSelectMode.None : MultiSelectMode.Row; }
			// Cell mode becomes row selection here, while DevExpress's Cell mode selects single
			// cells.
			set { fDataGrid.SelectionMode = value == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended; }
		}

		public int[] GetSelectedRowHandles()
		{
			return fDataGrid.SelectedItems.Cast<object>().Select(GetRowHandle).Where(h => h >= 0).ToArray();
		}

		/// <summary>
		/// Focuses the row, which replaces the single selection; DevExpress's SelectRow adds the
		/// row to the selection and leaves the focus where it is.
		/// </summary>
		public void SelectRow(int rowHandle)
		{
			object row = GetRowByHandle(rowHandle);
			if (row != null)
			{
				FocusedRow = row;
			}
		}

		/// <summary>
		/// The stand-in has no search panel; SearchString filters the rows.
		/// </summary>
		public void ShowSearchPanel(bool focus)
		{
		}

		internal int GetRowHandle(object row)
		{
			return row == null ? -1 : fRows.IndexOf(row);
		}

		internal object GetRowByHandle(int rowHandle)
		{
			return rowHandle >= 0 && rowHandle < fRows.Count ? fRows[rowHandle] : null;
		}

		public string SearchString
		{
			get { return (string)GetValue(SearchStringProperty); }
			set { SetValue(SearchStringProperty, value); }
		}

		/// <summary>
		/// A plain property here, so XAML cannot bind to it, unlike DevExpress's AllowEditing
		/// dependency property.
		/// </summary>
		public bool AllowEditing
		{
			get { return fAllowEditing; }
			set { fAllowEditing = value; Refresh(); }
		}

		public void ScrollIntoView(object row)
		{
			fDataGrid.ScrollIntoView(row);
		}

		public void MoveNextRow()
		{
			int handle = FocusedRowHandle;
			if (handle + 1 < fRows.Count)
			{
				FocusedRow = fRows[handle + 1];
			}
		}

		public void MovePrevRow()
		{
			int handle = FocusedRowHandle;
			if (handle > 0)
			{
				FocusedRow = fRows[handle - 1];
			}
		}

		/// <summary>
		/// Rebuilds the columns and rows. When the focused row is gone, the row now at its
		/// position is focused.
		/// </summary>
		internal void Refresh()
		{
			if (Grid == null)
			{
				return;
			}
			int oldHandle = FocusedRowHandle;
			List<GridColumn> columns = Grid.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex).ToList();
			if (columns.Count == 0 && Grid.AutoPopulateColumns)
			{
				columns = AutoColumns(Grid.Rows);
			}
			if (Grid.AutoGenerateColumns == AutoGenerateColumnsMode.AddNew)
			{
				columns.AddRange(AutoColumns(Grid.Rows).Where(a => columns.All(c => c.FieldName != a.FieldName)));
			}
			fDataGrid.Columns.Clear();
			foreach (GridColumn column in columns)
			{
				fDataGrid.Columns.Add(column.CreateColumn(AllowEditing));
			}

			IEnumerable<object> rows = Grid.Rows?.Cast<object>() ?? Enumerable.Empty<object>();
			rows = rows.Where(row => IsShown(row, columns));
			IOrderedEnumerable<object> sorted = null;
			// Sort keys go in the shown columns' order and hidden columns don't sort; DevExpress
			// orders them by each column's SortIndex.
			foreach (GridColumn column in columns.Where(c => c.SortOrder != ColumnSortOrder.None))
			{
				GridColumn sortColumn = column;
				Func<object, object> key = row => sortColumn.GetCellValue(row);
				bool descending = column.SortOrder == ColumnSortOrder.Descending;
				if (sorted == null)
				{
					sorted = descending ? rows.OrderByDescending(key) : rows.OrderBy(key);
				}
				else
				{
					sorted = descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key);
				}
			}
			fRows = (sorted ?? rows).ToList();

			fSelecting = true;
			fDataGrid.ItemsSource = fRows;
			fSelecting = false;
			if (FocusedRow != null && !fRows.Contains(FocusedRow) && oldHandle >= 0 && fRows.Count > 0)
			{
				FocusedRow = fRows[Math.Min(oldHandle, fRows.Count - 1)];
			}
			else
			{
				SelectFocusedRow();
			}
		}

		/// <summary>
		/// One column for each field of the rows (a DataView's columns, else the first row's properties).
		/// </summary>
		private static List<GridColumn> AutoColumns(IEnumerable rows)
		{
			PropertyDescriptorCollection properties = rows is ITypedList typed ? typed.GetItemProperties(null)
				: rows?.Cast<object>().Select(TypeDescriptor.GetProperties).FirstOrDefault();
			return properties?.Cast<PropertyDescriptor>().Select(p => new GridColumn { FieldName = p.Name }).ToList() ?? new List<GridColumn>();
		}

		/// <summary>
		/// Whether the row passes the grid's FilterString "[Field] = Value".
		/// </summary>
		private bool MatchesFilterString(object row)
		{
			if (!Grid.IsFilterEnabled)
			{
				return true;
			}
			if (LikeFilter.TryMatch(Grid.FilterString, row, out bool like))
			{
				return like;
			}
			Match match = Regex.Match(Grid.FilterString ?? string.Empty, @"^\s*\[([^\]]+)\]\s*=\s*'?([^']*?)'?\s*$");
			if (!match.Success)
			{
				// Any other filter text shows every row, whereas DevExpress parses its whole
				// criteria language.
				return true;
			}
			object value = new GridColumn { FieldName = match.Groups[1].Value }.GetCellValue(row);
			return string.Equals(value?.ToString(), match.Groups[2].Value, StringComparison.OrdinalIgnoreCase);
		}

		private bool IsShown(object row, List<GridColumn> columns)
		{
			if (!MatchesFilterString(row))
			{
				return false;
			}
			string search = SearchString;
			if (!string.IsNullOrEmpty(search) && !columns.Any(c => CellText(c, row).IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0))
			{
				return false;
			}
			foreach (GridColumn column in Grid.Columns)
			{
				string filter = column.AutoFilterValue?.ToString();
				if (string.IsNullOrEmpty(filter))
				{
					continue;
				}
				string text = CellText(column, row);
				bool match;
				switch (column.AutoFilterCondition)
				{
					case AutoFilterCondition.Contains:
						match = text.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
						break;
					case AutoFilterCondition.Equals:
						match = string.Equals(text, filter, StringComparison.CurrentCultureIgnoreCase);
						break;
					default:
						match = text.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase);
						break;
				}
				if (!match)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Saves the shown rows to an .xlsx file: the headers of the visible columns on the first
		/// line, then one line for each row with the columns' texts.
		/// </summary>
		public void ExportToXlsx(string filePath)
		{
			List<GridColumn> columns = Grid == null ? new List<GridColumn>() : Grid.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
			using (ClosedXML.Excel.XLWorkbook book = new ClosedXML.Excel.XLWorkbook())
			{
				ClosedXML.Excel.IXLWorksheet sheet = book.Worksheets.Add("Sheet1");
				for (int c = 0; c < columns.Count; c++)
				{
					sheet.Cell(1, c + 1).Value = (columns[c].Header ?? columns[c].FieldName)?.ToString();
					for (int r = 0; r < fRows.Count; r++)
					{
						sheet.Cell(r + 2, c + 1).Value = CellText(columns[c], fRows[r]);
					}
				}
				book.SaveAs(filePath);
			}
		}

		private static string CellText(GridColumn column, object row)
		{
			return column.GetCellValue(row)?.ToString() ?? string.Empty;
		}

		private void OnFocusedRowChanged(object oldRow, object newRow)
		{
			SelectFocusedRow();
			FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(oldRow, newRow));
		}

		private void SelectFocusedRow()
		{
			fSelecting = true;
			try
			{
				object row = FocusedRow != null && fRows.Contains(FocusedRow) ? FocusedRow : null;
				fDataGrid.SelectedItem = row;
				if (row != null)
				{
					fDataGrid.ScrollIntoView(row);
				}
			}
			finally
			{
				fSelecting = false;
			}
		}
	}
}
