// Stand-in for DevExpress.Xpf.Core.DXWindow: a plain WPF window.
using System.Windows;

namespace DevExpress.Xpf.Core
{
	public class DXWindow : Window
	{
	}
}
