// Stand-in for DevExpress.Xpf.Editors.ComboBoxStyleSettings: the plain drop-down look (the stand-in's own).
namespace DevExpress.Xpf.Editors
{
	public class ComboBoxStyleSettings : BaseEditStyleSettings
	{
	}
}
