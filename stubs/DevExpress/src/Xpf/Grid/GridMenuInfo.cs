// Stand-in for DevExpress.Xpf.Grid.GridMenuInfo: the column a grid's context menu is shown for.
namespace DevExpress.Xpf.Grid
{
	public class GridMenuInfo
	{
		public GridMenuInfo(GridColumn column)
		{
			Column = column;
		}

		public GridColumn Column { get; }
	}
}
