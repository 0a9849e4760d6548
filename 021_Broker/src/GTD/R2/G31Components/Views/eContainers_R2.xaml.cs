/*
 * A container list view whose view model is subscribed while the control is loaded and
 * unsubscribed when it unloads. Double-clicking the type or size fields runs the view model's
 * linking commands, Enter moves focus to the next field, and the close button returns to the
 * previous layer. On unload, empty container entries are cleared before the container count is
 * recalculated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Broker.GTD.R2.G31Components.ViewModels;
using DevExpress.Xpf.Grid;

namespace Broker.GTD.R2.G31Components.Views {
    public partial class eContainers_R2 {
        public eContainers_R2(eContainersR2ViewModel viewModel) {
            this.DataContext = viewModel;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            if (this.DataContext is eContainersR2ViewModel viewModel) viewModel.Subscribe();
        }

        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (this.DataContext is eContainersR2ViewModel viewModel) viewModel.LinkContainerTypeCodeCommand.Execute(null);
        }

        private void SizeCodes_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (this.DataContext is eContainersR2ViewModel viewModel) viewModel.LinkContainerSizeCodesCommand.Execute(null);
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            if ("NumRow" == e.Column.FieldName && e.IsGetData) e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        /// <summary>
        /// Pops this layer using its Z-index and then resets the remembered layer type name.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e) {
            (this.Tag as LayerManager)?.BackLayer(Panel.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            if (this.DataContext is eContainersR2ViewModel viewModel) {
                viewModel.Unsubscribe();
                // Empty entries are removed first so that the count recalculated next does not
                // include them.
                viewModel.Containers.ClearEmpty();
                viewModel.UpdateContainerInfoCount();
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e) {
            // Enter moves focus forward the way Tab does, and marking the key handled stops any
            // further processing of it.
            if (Key.Return == e.Key && null != Keyboard.FocusedElement) {
                var element = (UIElement)Keyboard.FocusedElement;
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }
    }
}
