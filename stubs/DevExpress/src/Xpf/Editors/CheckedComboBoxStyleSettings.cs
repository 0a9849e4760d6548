// Stand-in for DevExpress.Xpf.Editors.CheckedComboBoxStyleSettings: a combo box whose items are checked (kept, not drawn by the stand-in).
namespace DevExpress.Xpf.Editors
{
	public class CheckedComboBoxStyleSettings : BaseEditStyleSettings
	{
	}
}
