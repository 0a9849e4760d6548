// Stand-in for DevExpress.Xpf.Ribbon.RibbonControl: holds the ribbon's page category as plain content.
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
	public class RibbonControl : ContentControl
	{
		public bool IsMinimized { get; set; }

		public bool AllowKeyTips { get; set; }
	}
}
