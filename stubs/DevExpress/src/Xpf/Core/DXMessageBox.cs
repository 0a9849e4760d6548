// Stand-in for DevExpress.Xpf.Core.DXMessageBox: the WPF MessageBox.
using System.Windows;

namespace DevExpress.Xpf.Core
{
	public static class DXMessageBox
	{
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox.Show(messageBoxText, caption, button, icon);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox.Show(owner, messageBoxText, caption, button, icon);
		}

		/// <summary>
		/// A plain WPF MessageBox is always shown and floatingMode is ignored, unlike DevExpress's
		/// themed box.
		/// </summary>
		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, FloatingMode floatingMode)
		{
			return MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult, options);
		}
	}
}
