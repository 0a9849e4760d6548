// Stand-in for DevExpress.Xpf.Editors.SpinEventArgs: an editor's value about to be spun (mouse wheel, arrow keys).
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public class SpinEventArgs : RoutedEventArgs
	{
		public bool IsSpinUp { get; set; }
	}
}
