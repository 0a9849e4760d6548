// Stand-in for DevExpress.Xpf.Ribbon.DXRibbonWindow: a plain WPF window (the ribbon is the window's content).
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Ribbon
{
	public class DXRibbonWindow : DXWindow
	{
	}
}
