// Stand-in for DevExpress.Xpf.Bars.BarStaticItemLink: shows the content (or template) of the BarStaticItem named BarItemName.
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
	public class BarStaticItemLink : ContentControl
	{
		public BarStaticItemLink()
		{
			Loaded += delegate
			{
				BarItem item = BarManager.Of(this)?.FindItem(BarItemName);
				if (item != null && Content == null)
				{
					ContentTemplate = item.ContentTemplate;
					Content = item.Content ?? item;
				}
			};
		}

		public string BarItemName { get; set; }
	}
}
