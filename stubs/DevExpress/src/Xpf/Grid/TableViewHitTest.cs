// Stand-in for DevExpress.Xpf.Grid.TableViewHitTest: what part of a table view an element is.
namespace DevExpress.Xpf.Grid
{
	public enum TableViewHitTest
	{
		None,
		Row,
		RowCell
	}
}
