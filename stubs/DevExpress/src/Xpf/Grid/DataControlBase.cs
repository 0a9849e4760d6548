// Stand-in for DevExpress.Xpf.Grid.DataControlBase: only its ItemsSourceProperty, which is the grid's.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
	public static class DataControlBase
	{
		public static readonly DependencyProperty ItemsSourceProperty = GridControl.ItemsSourceProperty;
	}
}
