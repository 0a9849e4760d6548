// Stand-in for DevExpress.Xpf.Grid.TableView: the table view of a GridControl (no auto-filter row is drawn).
namespace DevExpress.Xpf.Grid
{
	public partial class TableView : DataViewBase
	{
		public bool ShowAutoFilterRow { get; set; }

		/// <summary>
		/// The target a column header dropped on empty space goes to.
		/// </summary>
		protected virtual DevExpress.Xpf.Core.IDropTarget CreateEmptyDropTarget()
		{
			return new Native.RemoveColumnDropTarget();
		}

		public bool AutoWidth { get; set; }

		public bool ShowGroupPanel { get; set; }

		public bool AllowColumnMoving { get; set; }

		public bool AllowPerPixelScrolling { get; set; }

		public bool AllowSorting { get; set; }

		public ShowFilterPanelMode ShowFilterPanelMode { get; set; }

		public GridViewNavigationStyle NavigationStyle { get; set; }

		public RowData FocusedRowData
		{
			get { return FocusedRow == null ? null : new RowData(FocusedRow); }
		}

		/// <summary>
		/// The row that holds the element (its DataGrid row), or handle -1.
		/// </summary>
		public TableViewHitInfo CalcHitInfo(System.Windows.DependencyObject element)
		{
			System.Windows.Controls.DataGridCell cell = null;
			while (element != null && !(element is System.Windows.Controls.DataGridRow))
			{
				cell = cell ?? element as System.Windows.Controls.DataGridCell;
				element = element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : System.Windows.LogicalTreeHelper.GetParent(element);
			}
			System.Windows.Controls.DataGridRow row = element as System.Windows.Controls.DataGridRow;
			TableViewHitInfo info = new TableViewHitInfo(row == null ? -1 : GetRowHandle(row.Item));
			if (cell != null && Grid != null)
			{
				info.Column = System.Linq.Enumerable.FirstOrDefault(Grid.Columns, c => c.ShownColumn == cell.Column);
			}
			return info;
		}
	}
}
