// Stand-in for DevExpress.Xpf.Grid.MultiSelectMode: whether a view selects one row or several.
namespace DevExpress.Xpf.Grid
{
	public enum MultiSelectMode
	{
		None,
		Row,
		Cell
	}
}
