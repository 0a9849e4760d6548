// Stand-in for DevExpress.Xpf.Editors.CheckedListBoxEditStyleSettings: a list whose items are checked (kept, not drawn by the stand-in).
namespace DevExpress.Xpf.Editors
{
	public class CheckedListBoxEditStyleSettings : BaseEditStyleSettings
	{
	}
}
