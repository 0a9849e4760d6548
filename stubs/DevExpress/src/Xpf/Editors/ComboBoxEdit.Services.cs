// Stand-in for DevExpress.Xpf.Editors.ComboBoxEdit: the PopupClosed event (raised when the inner combo box's drop-down closes).
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public partial class ComboBoxEdit
	{
		/// <summary>Raised after the drop-down closes.</summary>
		public event ClosePopupEventHandler PopupClosed;

		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);
			if (visualAdded is ComboBox comboBox)
			{
				comboBox.DropDownClosed += delegate { PopupClosed?.Invoke(this, new ClosePopupEventArgs(EditValue)); };
			}
		}
	}
}
