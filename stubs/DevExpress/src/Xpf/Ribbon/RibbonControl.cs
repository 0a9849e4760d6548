// Stand-in for DevExpress.Xpf.Ribbon.RibbonControl: holds the ribbon's page category as plain content.
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
	public partial class RibbonControl : ContentControl
	{
		public bool IsMinimized { get; set; }

		// The page categories: the stand-in holds one, its content.
		public System.Collections.Generic.IEnumerable<RibbonDefaultPageCategory> Categories
		{
			get { return Content is RibbonDefaultPageCategory category ? new[] { category } : new RibbonDefaultPageCategory[0]; }
		}

		public bool AllowKeyTips { get; set; }

		// The quick-access toolbar's links (the stand-in shows no toolbar).
		public DevExpress.Xpf.Bars.BarItemLinkCollection ToolbarItemLinks { get; } = new DevExpress.Xpf.Bars.BarItemLinkCollection();
	}
}
