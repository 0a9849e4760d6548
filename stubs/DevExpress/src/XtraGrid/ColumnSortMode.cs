// Stand-in for DevExpress.XtraGrid.ColumnSortMode.
namespace DevExpress.XtraGrid
{
	public enum ColumnSortMode
	{
		Default,
		Value,
		DisplayText,
		Custom
	}
}
