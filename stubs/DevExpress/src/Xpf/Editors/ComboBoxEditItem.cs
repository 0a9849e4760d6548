// Stand-in for DevExpress.Xpf.Editors.ComboBoxEditItem: one item of a ComboBoxEdit's Items.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public class ComboBoxEditItem : ComboBoxItem
	{
	}
}
