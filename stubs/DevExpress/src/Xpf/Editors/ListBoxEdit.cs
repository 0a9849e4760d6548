// Stand-in for DevExpress.Xpf.Editors.ListBoxEdit: a WPF ListBox.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public partial class ListBoxEdit : ListBox
	{
	}
}
