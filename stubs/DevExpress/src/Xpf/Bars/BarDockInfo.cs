// Stand-in for DevExpress.Xpf.Bars.BarDockInfo: where a bar is docked (kept only: bars are shown above the content).
namespace DevExpress.Xpf.Bars
{
	public class BarDockInfo
	{
		public BarContainerType ContainerType { get; set; }
	}
}
