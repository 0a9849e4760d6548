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
	}
}
