// Stand-in for DevExpress.Xpf.Editors.Settings.TextEditSettings: the input mask and underline of a grid cell (kept, not applied by the stand-in).
namespace DevExpress.Xpf.Editors.Settings
{
	public partial class TextEditSettings
	{
		public string Mask { get; set; }

		public MaskType MaskType { get; set; }

		public bool MaskUseAsDisplayFormat { get; set; }

		public bool ShowLine { get; set; } = true;

		public string LineStyle { get; set; }
	}
}
