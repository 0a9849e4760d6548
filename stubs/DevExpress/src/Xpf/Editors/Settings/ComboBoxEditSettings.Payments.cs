// Stand-in for DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings (members of the payment windows).
namespace DevExpress.Xpf.Editors.Settings
{
	public partial class ComboBoxEditSettings
	{
		/// <summary>Kept only: the stand-in's cells are picked from the list or typed as text.</summary>
		public bool IsTextEditable { get; set; } = true;
	}
}
