// Stand-in for DevExpress.Xpf.Editors.BaseEditStyleSettings: the look of an editor (kept, not drawn by the stand-in).
namespace DevExpress.Xpf.Editors
{
	public class BaseEditStyleSettings
	{
	}
}
