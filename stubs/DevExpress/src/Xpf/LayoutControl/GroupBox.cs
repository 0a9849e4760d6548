// Stand-in for DevExpress.Xpf.LayoutControl.GroupBox: a framed group of controls, shown as a plain WPF GroupBox.
namespace DevExpress.Xpf.LayoutControl
{
	public class GroupBox : System.Windows.Controls.GroupBox
	{
	}
}
