// Stand-in for DevExpress.Xpf.Grid.GridMenuType: which part of the grid a context menu belongs to.
namespace DevExpress.Xpf.Grid
{
	public enum GridMenuType
	{
		Column,
		GroupPanel,
		TotalSummary,
		RowCell,
		GroupFooter
	}
}
