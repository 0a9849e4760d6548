/*
 * Replaces the grid's drop target that removes a column when its header is dragged off the grid.
 * It asks the user to confirm hiding the column before the base removal runs.
 */
using System.Windows;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;

namespace Broker
{
    public class RemoveColumnDropTargetEx : DevExpress.Xpf.Grid.Native.RemoveColumnDropTarget
    {
        public override void Drop(UIElement source, Point pt)
        {
            TableView tableView = GetDataView(source) as TableView;
            GridColumn gridColumn = (source as GridColumnHeader).DataContext as GridColumn;
            MessageBoxResult result = MessageBox.Show(string.Format("Скрыть колонку \"{0}\"?", gridColumn.Header), "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // On No, the drag auto-scroll is stopped and base Drop is skipped, so the column stays
            // visible.
            if (result == MessageBoxResult.No)
            {
                DragDropScroller.StopScrolling(GetDataView(source));
                return;
            }
            base.Drop(source, pt);
        }
    }
}
