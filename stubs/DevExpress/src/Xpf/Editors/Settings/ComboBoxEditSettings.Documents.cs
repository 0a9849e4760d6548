// Stand-in for DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings.PopupContentTemplate: the content of a cell's drop-down (kept, the stand-in's cell shows the value).
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors.Settings
{
	public partial class ComboBoxEditSettings
	{
		public ControlTemplate PopupContentTemplate { get; set; }
	}
}
