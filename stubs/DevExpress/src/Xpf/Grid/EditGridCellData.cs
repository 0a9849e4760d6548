// Stand-in for DevExpress.Xpf.Grid.EditGridCellData: an editable cell's data, with the row it is in.
namespace DevExpress.Xpf.Grid
{
	public class EditGridCellData : GridCellData
	{
		public RowData RowData { get; set; }
	}
}
