// Stand-in for DevExpress.Xpf.Bars.BarItemLinkBase: the base of the links shown on a bar or the ribbon's quick-access toolbar.
namespace DevExpress.Xpf.Bars
{
	public class BarItemLinkBase
	{
	}
}
