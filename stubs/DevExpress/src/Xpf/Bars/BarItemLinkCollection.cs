// Stand-in for DevExpress.Xpf.Bars.BarItemLinkCollection: links of a bar; adding an item adds a link to it by its name.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Bars
{
	public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
	{
		public void Add(BarItem item)
		{
			Add(new BarItemLink { BarItemName = item.Name });
		}
	}
}
