// Stand-in for DevExpress.Xpf.Editors.SpinEdit: a number editor (a TextEdit here; no spin buttons).
namespace DevExpress.Xpf.Editors
{
	public class SpinEdit : TextEdit
	{
	}
}
