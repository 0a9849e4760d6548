// Stand-in for the item-link collection of DevExpress.Xpf.Ribbon.RibbonPageGroup: the group's links; adding a bar item adds a link to it by its name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
	public class RibbonPageGroupItemLinks : IEnumerable<UIElement>
	{
		private readonly RibbonPageGroup fGroup;

		public RibbonPageGroupItemLinks(RibbonPageGroup group)
		{
			fGroup = group;
		}

		public void Add(BarItem item)
		{
			fGroup.Items.Add(new BarButtonItemLink { BarItemName = item.Name });
		}

		public IEnumerator<UIElement> GetEnumerator()
		{
			return fGroup.Items.OfType<UIElement>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
