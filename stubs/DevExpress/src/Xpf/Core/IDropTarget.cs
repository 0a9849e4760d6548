// Stand-in for DevExpress.Xpf.Core.IDropTarget: where a dragged column header is dropped.
using System.Windows;

namespace DevExpress.Xpf.Core
{
	public interface IDropTarget
	{
		void Drop(UIElement source, Point pt);
	}
}
