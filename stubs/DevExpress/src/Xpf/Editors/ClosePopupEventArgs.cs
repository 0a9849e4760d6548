// Stand-in for DevExpress.Xpf.Editors.ClosePopupEventArgs: raised after an editor's drop-down closes.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public class ClosePopupEventArgs : RoutedEventArgs
	{
		public ClosePopupEventArgs(object editValue)
		{
			EditValue = editValue;
		}

		/// <summary>The editor's value when the drop-down closed.</summary>
		public object EditValue { get; }
	}
}
