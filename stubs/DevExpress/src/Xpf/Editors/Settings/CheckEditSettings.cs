// Stand-in for DevExpress.Xpf.Editors.Settings.CheckEditSettings: a grid column whose cells are check boxes (shown as the value by the stand-in).
namespace DevExpress.Xpf.Editors.Settings
{
	public class CheckEditSettings : BaseEditSettings
	{
	}
}
