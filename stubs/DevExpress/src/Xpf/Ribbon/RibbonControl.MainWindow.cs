// Stand-in for DevExpress.Xpf.Ribbon.RibbonControl (Manager): the bar manager whose items the ribbon's links show.
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
	public partial class RibbonControl
	{
		public BarManager Manager
		{
			get { return BarManager.Of(this); }
		}
	}
}
