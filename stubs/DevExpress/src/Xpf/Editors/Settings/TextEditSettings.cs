// Stand-in for DevExpress.Xpf.Editors.Settings.TextEditSettings.
using System.Windows;

namespace DevExpress.Xpf.Editors.Settings
{
	public partial class TextEditSettings : BaseEditSettings
	{
		public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;

		// The format string of the shown value (e.g. "d" for a short date).
		public string DisplayFormat { get; set; }

		/// <summary>
		/// The template of the tooltip a cell shows with its full text.
		/// </summary>
		public DataTemplate TrimmedTextToolTipContentTemplate { get; set; }
	}
}
