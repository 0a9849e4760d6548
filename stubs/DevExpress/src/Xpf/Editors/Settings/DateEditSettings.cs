// Stand-in for DevExpress.Xpf.Editors.Settings.DateEditSettings: dates shown as short dates.
namespace DevExpress.Xpf.Editors.Settings
{
	public partial class DateEditSettings : TextEditSettings
	{
	}
}
