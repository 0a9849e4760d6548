/*
 * Code-behind for a grid view whose only logic is row numbering: the NumRow unbound column shows
 * each row's one-based position in the grid's current display order.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Broker.GTD.R2.G31Components.Views {
    /// <summary>
    /// Interaction logic for G31_10_R2.xaml
    /// </summary>
    public partial class G31_10_R2 {
        public G31_10_R2() {
            InitializeComponent();
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            if ("NumRow" == e.Column.FieldName && e.IsGetData) e.Value = CIMGrid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }
    }
}
