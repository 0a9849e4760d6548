// Stand-in for DevExpress.Xpf.Bars.BarItemLink: a link to the bar item named BarItemName.
namespace DevExpress.Xpf.Bars
{
	public class BarItemLink : BarItemLinkBase
	{
		public string BarItemName { get; set; }
	}
}
