/*
 * Grid table view whose empty-area drop target is a RemoveColumnDropTargetEx in place of the base
 * one.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace Broker
{
    public class TableViewEx : TableView
    {
        public TableViewEx()
            : base()
        {
        }

        protected override IDropTarget CreateEmptyDropTarget()
        {
            return new RemoveColumnDropTargetEx();
        }
    }
}
