// Stand-in for DevExpress.Xpf.Core.DXTabItem: a WPF TabItem.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
	public class DXTabItem : TabItem
	{
		/// <summary>
		/// Whether the user may hide the tab (the stand-in draws no hide button).
		/// </summary>
		public DevExpress.Utils.DefaultBoolean AllowHide { get; set; }
	}
}
