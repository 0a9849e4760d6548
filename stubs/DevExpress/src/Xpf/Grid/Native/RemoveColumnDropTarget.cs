// Stand-in for DevExpress.Xpf.Grid.Native.RemoveColumnDropTarget: a header dropped outside the headers hides its column.
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Grid.Native
{
	public class RemoveColumnDropTarget : IDropTarget
	{
		public virtual void Drop(UIElement source, Point pt)
		{
			GridColumn column = (source as FrameworkElement)?.DataContext as GridColumn;
			if (column != null)
			{
				column.Visible = false;
			}
		}

		/// <summary>
		/// The view holding the header, or null.
		/// </summary>
		protected DataViewBase GetDataView(UIElement source)
		{
			DependencyObject element = source;
			while (element != null && !(element is DataViewBase))
			{
				element = element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
			}
			return (DataViewBase)element;
		}
	}
}
