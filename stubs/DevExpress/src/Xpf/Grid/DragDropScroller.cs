// Stand-in for DevExpress.Xpf.Grid.DragDropScroller: the stand-in grid has no drag auto-scroll, so there is nothing to stop.
namespace DevExpress.Xpf.Grid
{
	public static class DragDropScroller
	{
		public static void StopScrolling(DataViewBase view)
		{
		}
	}
}
