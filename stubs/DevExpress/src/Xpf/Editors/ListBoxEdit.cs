// Stand-in for DevExpress.Xpf.Editors.ListBoxEdit: a WPF ListBox.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public class ListBoxEdit : ListBox
	{
	}
}
