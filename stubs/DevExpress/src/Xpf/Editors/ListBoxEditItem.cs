// Stand-in for DevExpress.Xpf.Editors.ListBoxEditItem: an item of a ListBoxEdit.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public class ListBoxEditItem : ListBoxItem
	{
	}
}
