// Stand-in for DevExpress.Xpf.Grid.TableView: the switches of the column header menu and the group panel
// (kept only: the stand-in grid has no filter editor, grouping or drop area).
namespace DevExpress.Xpf.Grid
{
	public partial class TableView
	{
		public bool AllowColumnFiltering { get; set; } = true;

		public bool AllowFilterEditor { get; set; } = true;

		public bool AllowMoveColumnToDropArea { get; set; } = true;

		public bool AllowGrouping { get; set; } = true;
	}
}
