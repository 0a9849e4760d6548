// Stand-in for DevExpress.Xpf.Grid.GridCellData: what a cell template selector gets for a cell (its column and the row's object).
namespace DevExpress.Xpf.Grid
{
	public class GridCellData
	{
		public GridColumn Column { get; set; }

		public object Data { get; set; }
	}
}
