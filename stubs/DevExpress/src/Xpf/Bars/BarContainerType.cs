// Stand-in for DevExpress.Xpf.Bars.BarContainerType: the sides a bar can be docked to.
namespace DevExpress.Xpf.Bars
{
	public enum BarContainerType
	{
		None,
		Top,
		Bottom,
		Left,
		Right,
		Floating
	}
}
