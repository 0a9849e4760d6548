/*
 * Chooses the expanded row-detail template for a DevExpress grid of trash documents according to
 * each row's document type. The selector keeps the grid passed to its constructor. For each item
 * it resolves the underlying TrashDocument through that grid's row handle, then looks up a named
 * DataTemplate in the resources reachable from the container.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using System.Windows;
using System.Windows.Controls;

namespace Broker {
    public class TrashTemplateSelector : DataTemplateSelector {
        private DevExpress.Xpf.Grid.GridControl fGrid;

        public TrashTemplateSelector(DevExpress.Xpf.Grid.GridControl grid) {
            fGrid = grid;
        }
        
        /// <summary>
        /// Returns null, so no detail template, when the item is not RowData, the row is not a
        /// TrashDocument, or its DocType has no case below. RowHandle.Value is read directly, so
        /// the RowData must carry a row handle.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            DevExpress.Xpf.Grid.RowData row = item as RowData;
            if (row == null) return null;

            TrashDocument trash = fGrid.GetRow(row.RowHandle.Value) as TrashDocument;
            if (trash == null) return null;
            switch (trash.DocType) {
                case DocumentType.DT_GTD:
                    // FindResource searches from the container up through its ancestors and the
                    // application resources and throws if the key is absent, so each key below
                    // must exist in XAML. The container must be a FrameworkElement for the cast.
                    return (DataTemplate)((FrameworkElement)container).FindResource("GTDExpandableRowDetailTemplate");
                case DocumentType.DT_TD:
                    return (DataTemplate)((FrameworkElement)container).FindResource("TDExpandableRowDetailTemplate");
                case DocumentType.DT_DTS:
                    return (DataTemplate)((FrameworkElement)container).FindResource("DTSExpandableRowDetailTemplate");
                case DocumentType.DT_KTS:
                    return (DataTemplate)((FrameworkElement)container).FindResource("KTSExpandableRowDetailTemplate");
                case DocumentType.DT_KDT:
                    return (DataTemplate)((FrameworkElement)container).FindResource("KDTExpandableRowDetailTemplate");
                case DocumentType.DT_MDP:
                    return (DataTemplate)((FrameworkElement)container).FindResource("MDPExpandableRowDetailTemplate");
                case DocumentType.DT_STATEMENT:
                    return (DataTemplate)((FrameworkElement)container).FindResource("StatementExpandableRowDetailTemplate");
                case DocumentType.DT_STATEMENT_DT:
                    return (DataTemplate)((FrameworkElement)container).FindResource("StatementDTExpandableRowDetailTemplate");
                case DocumentType.DT_EXPRESS_DT:
                    return (DataTemplate)((FrameworkElement)container).FindResource("ExpressDTExpandableRowDetailTemplate");
                case DocumentType.DT_TD_TR:
                    return (DataTemplate)((FrameworkElement)container).FindResource("TDTransportExpandableRowDetailTemplate");

                default: return null;
            }
        }
    }
}
