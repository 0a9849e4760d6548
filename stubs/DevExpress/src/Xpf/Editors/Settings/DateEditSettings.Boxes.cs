// Stand-in for DevExpress.Xpf.Editors.Settings.DateEditSettings: the text an empty date cell is given (kept only).
namespace DevExpress.Xpf.Editors.Settings
{
	public partial class DateEditSettings
	{
		public string NullText { get; set; }
	}
}
