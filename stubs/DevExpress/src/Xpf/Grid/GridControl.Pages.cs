// Stand-in for DevExpress.Xpf.Grid.GridControl: grouping by a column. The stand-in draws no group rows: a
// grouped column only sorts the rows, so every handle is a data row's and no row has a parent group.
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
	public partial class GridControl
	{
		private readonly List<GridColumn> fGroupedColumns = new List<GridColumn>();

		public bool IsGrouped
		{
			get { return fGroupedColumns.Count > 0; }
		}

		public void GroupBy(string fieldName)
		{
			GridColumn column = Columns.FirstOrDefault(c => c.FieldName == fieldName);
			if (column == null)
			{
				return;
			}
			if (!fGroupedColumns.Contains(column))
			{
				fGroupedColumns.Add(column);
			}
			GroupBy(column, ColumnSortOrder.Ascending);
		}

		public void ClearGrouping()
		{
			foreach (GridColumn column in fGroupedColumns)
			{
				column.SortOrder = ColumnSortOrder.None;
			}
			fGroupedColumns.Clear();
		}

		/// <summary>Nothing to do: no group rows are drawn, so none is collapsed.</summary>
		public void ExpandAllGroups()
		{
		}

		public bool IsGroupRowHandle(int rowHandle)
		{
			return false;
		}

		public int GetParentRowHandle(int rowHandle)
		{
			return DataControllerBase.InvalidRow;
		}

		public int GetChildRowCount(int groupRowHandle)
		{
			return 0;
		}

		public int GetChildRowHandle(int groupRowHandle, int childIndex)
		{
			return DataControllerBase.InvalidRow;
		}
	}
}
