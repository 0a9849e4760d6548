// Stand-in for DevExpress.Xpf.Grid.LookUp.LookUpEditSettings: a grid column's look-up editor; values
// are shown like a ComboBoxEditSettings (DisplayMember of the matching ItemsSource row).
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid.LookUp
{
	public class LookUpEditSettings : DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings
	{
		/// <summary>Kept only: the stand-in's drop-down shows the rows' text, no columns.</summary>
		public bool AutoPopulateColumns { get; set; }

		/// <summary>Kept only: the stand-in's drop-down is the plain list.</summary>
		public ControlTemplate PopupContentTemplate { get; set; }
	}
}
