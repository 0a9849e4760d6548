// Stand-in for DevExpress.Xpf.Ribbon.RibbonPageGroup: a captioned group of bar item links in a row.
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
	public class RibbonPageGroup : HeaderedItemsControl
	{
		public RibbonPageGroup()
		{
			ItemsPanel = new ItemsPanelTemplate(new System.Windows.FrameworkElementFactory(typeof(WrapPanel)));
		}

		public string Caption
		{
			get { return Header as string; }
			set { Header = value; }
		}

		// The group's item links (its children).
		public RibbonPageGroupItemLinks ItemLinks
		{
			get { return new RibbonPageGroupItemLinks(this); }
		}

		public new bool IsVisible
		{
			get { return Visibility == System.Windows.Visibility.Visible; }
			set { Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
		}
	}
}
