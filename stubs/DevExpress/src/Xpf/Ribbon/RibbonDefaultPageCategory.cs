// Stand-in for DevExpress.Xpf.Ribbon.RibbonDefaultPageCategory: the ribbon pages, shown as tabs.
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
	public class RibbonDefaultPageCategory : TabControl
	{
		public System.Collections.Generic.IEnumerable<RibbonPage> Pages
		{
			get { return System.Linq.Enumerable.OfType<RibbonPage>(Items); }
		}
	}
}
