// Stand-in for DevExpress.Xpf.Grid.LookUp.LookUpEdit: a drop-down editor picking a row of ItemsSource (a ComboBoxEdit here).
namespace DevExpress.Xpf.Grid.LookUp
{
	public class LookUpEdit : DevExpress.Xpf.Editors.LookUpEditBase
	{
		/// <summary>Kept only: the stand-in's drop-down shows the rows' text, no columns.</summary>
		public bool AutoPopulateColumns { get; set; }

		/// <summary>Kept only: the stand-in's drop-down is the plain list.</summary>
		public System.Windows.Controls.ControlTemplate PopupContentTemplate { get; set; }
	}
}
