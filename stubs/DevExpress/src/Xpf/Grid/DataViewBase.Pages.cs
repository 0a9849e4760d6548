// Stand-in for DevExpress.Xpf.Grid.DataViewBase: ending an edit, selecting all rows, the focused column and
// copying rows to the clipboard as text (the shown columns' values by tabs, a row a line).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public partial class DataViewBase
	{
		/// <summary>
		/// Writes the cell being edited into its row; false when the row refuses the value.
		/// </summary>
		public bool CommitEditing()
		{
			return fDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
		}

		public void SelectAll()
		{
			if (fDataGrid.SelectionMode != DataGridSelectionMode.Single)
			{
				fDataGrid.SelectAll();
			}
		}

		/// <summary>
		/// The column of the current cell; null when no cell is current.
		/// </summary>
		public GridColumn FocusedColumn
		{
			get
			{
				DataGridColumn current = fDataGrid.CurrentColumn;
				return current == null || Grid == null ? null : Grid.Columns.FirstOrDefault(c => c.ShownColumn == current);
			}
			set
			{
				fDataGrid.CurrentColumn = value?.ShownColumn;
			}
		}

		public void CopySelectedRowsToClipboard()
		{
			CopyRowsToClipboard(GetSelectedRowHandles());
		}

		public void CopyRowsToClipboard(IEnumerable<int> rowHandles)
		{
			List<object> rows = rowHandles.Select(GetRowByHandle).Where(r => r != null).ToList();
			if (rows.Count == 0 || Grid == null)
			{
				return;
			}
			List<GridColumn> columns = Grid.Columns.Where(c => c.Visible).ToList();
			StringBuilder text = new StringBuilder();
			foreach (object row in rows)
			{
				text.AppendLine(string.Join("\t", columns.Select(c => System.Convert.ToString(c.GetCellValue(row)))));
			}
			Clipboard.SetText(text.ToString());
		}

		/// <summary>
		/// Copies the rows from the first handle to the last one, both included.
		/// </summary>
		public void CopyRangeToClipboard(int startRowHandle, int endRowHandle)
		{
			CopyRowsToClipboard(Enumerable.Range(startRowHandle, System.Math.Max(0, endRowHandle - startRowHandle + 1)));
		}
	}
}
