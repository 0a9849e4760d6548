// Stand-in for DevExpress.Xpf.Core.DXTabItem: a WPF TabItem.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
	public class DXTabItem : TabItem
	{
	}
}
