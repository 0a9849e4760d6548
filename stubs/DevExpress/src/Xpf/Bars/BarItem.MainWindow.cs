// Stand-in for DevExpress.Xpf.Bars.BarItem (BarItemName): the name links use for the item.
namespace DevExpress.Xpf.Bars
{
	public partial class BarItem
	{
		public string BarItemName
		{
			get { return Name; }
		}
	}
}
