// Stand-in for DevExpress.Xpf.Editors.TextEditBase: the base of the text editors (TextEdit and those built on it).
namespace DevExpress.Xpf.Editors
{
	public class TextEditBase : BaseEdit
	{
	}
}
