// Stand-in for DevExpress.Xpf.Grid.GridControl.ShowBorder: the grid's frame.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
	public partial class GridControl
	{
		public bool ShowBorder
		{
			get { return BorderThickness != new Thickness(0); }
			set { BorderThickness = value ? new Thickness(1) : new Thickness(0); }
		}
	}
}
