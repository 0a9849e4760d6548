// Stand-in for DevExpress.Xpf.Bars.BarStaticItem: a bar item showing static content.
namespace DevExpress.Xpf.Bars
{
	public class BarStaticItem : BarItem
	{
	}
}
