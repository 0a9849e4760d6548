// Stand-in for DevExpress.Xpf.Grid.DataViewBase: moving the focus to the first row and to the next cell.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public partial class DataViewBase
	{
		public void MoveFirstRow()
		{
			if (fRows.Count > 0)
			{
				FocusedRow = fRows[0];
			}
		}

		public void MoveNextCell()
		{
			List<DataGridColumn> columns = fDataGrid.Columns.Where(c => c.Visibility == System.Windows.Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
			if (columns.Count == 0)
			{
				return;
			}
			int index = columns.IndexOf(fDataGrid.CurrentColumn);
			if (index + 1 < columns.Count)
			{
				fDataGrid.CurrentColumn = columns[index + 1];
			}
			else if (FocusedRowHandle + 1 < fRows.Count)
			{
				MoveNextRow();
				fDataGrid.CurrentColumn = columns[0];
			}
		}
	}
}
