// Stand-in for DevExpress.Xpf.Grid.FixedStyle: where a grid column is pinned.
namespace DevExpress.Xpf.Grid
{
	public enum FixedStyle
	{
		None,
		Left,
		Right
	}
}
