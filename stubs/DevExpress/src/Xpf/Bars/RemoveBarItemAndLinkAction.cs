// Stand-in for DevExpress.Xpf.Bars.RemoveBarItemAndLinkAction: a menu customization that removes
// the item named ItemName (the stand-in's grids draw no column menu, so there is nothing to remove).
using System.Windows;

namespace DevExpress.Xpf.Bars
{
	public class RemoveBarItemAndLinkAction : DependencyObject
	{
		public string ItemName { get; set; }
	}
}
