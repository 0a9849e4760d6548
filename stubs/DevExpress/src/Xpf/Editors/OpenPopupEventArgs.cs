// Stand-in for DevExpress.Xpf.Editors.OpenPopupEventArgs: raised before an editor's drop-down opens.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public class OpenPopupEventArgs : RoutedEventArgs
	{
		/// <summary>Set to keep the drop-down closed.</summary>
		public bool Cancel { get; set; }
	}
}
