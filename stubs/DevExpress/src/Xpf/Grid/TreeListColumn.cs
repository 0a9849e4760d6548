// Stand-in for DevExpress.Xpf.Grid.TreeListColumn: one column of a TreeListControl (the field shown and its header).
using System.Windows;

namespace DevExpress.Xpf.Grid
{
	public class TreeListColumn : DependencyObject
	{
		public string FieldName { get; set; }

		public object Header { get; set; }

		public double Width { get; set; }
	}
}
