// Stand-in for DevExpress.Xpf.Grid.GridViewNavigationStyle: whether a view focuses rows or cells.
namespace DevExpress.Xpf.Grid
{
	public enum GridViewNavigationStyle
	{
		Row,
		Cell
	}
}
