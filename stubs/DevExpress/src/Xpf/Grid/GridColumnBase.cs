// Stand-in for DevExpress.Xpf.Grid.GridColumnBase: the base of the grid columns; a column shown or hidden (Visible) is the GridColumn's.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
	public class GridColumnBase : DependencyObject
	{
		public bool Visible
		{
			get { return ((GridColumn)this).Visible; }
			set { ((GridColumn)this).Visible = value; }
		}
	}
}
