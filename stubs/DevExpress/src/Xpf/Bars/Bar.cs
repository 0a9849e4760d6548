// Stand-in for DevExpress.Xpf.Bars.Bar: a tool bar of a BarManager; its links (ItemLinks) are its items.
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
	public class Bar : ToolBar
	{
		public string Caption { get; set; }

		public BarDockInfo DockInfo { get; set; }

		public ItemCollection ItemLinks
		{
			get { return Items; }
		}
	}
}
