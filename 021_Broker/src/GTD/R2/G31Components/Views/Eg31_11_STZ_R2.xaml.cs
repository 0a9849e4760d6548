/*
 * Shows a grid bound to its view model. It numbers the rows in display order and returns to the
 * previous layer when closed.
 */
using System.Windows;
using System.Windows.Controls;
using Broker.GTD.R2.G31Components.ViewModels;
using DevExpress.Xpf.Grid;

namespace Broker.GTD.R2.G31Components.Views {
    public partial class Eg31_11_STZ_R2 {
        public Eg31_11_STZ_R2(Eg31_11_STZ_R2ViewModel viewModel) {
            this.DataContext = viewModel;
            InitializeComponent();
        }

        private void bClose_Click(object sender, RoutedEventArgs e) {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            // Row handles are zero-based and follow the grid's display order, so the list row
            // shown first gets handle 0 and displays 1.
            if ("NumRow" == e.Column.FieldName && e.IsGetData) e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }
    }
}
