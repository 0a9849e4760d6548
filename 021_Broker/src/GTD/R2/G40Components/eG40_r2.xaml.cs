/*
 * Code-behind for a user control that takes its view model in the constructor and sets it as
 * DataContext before InitializeComponent, so bindings resolve against it from the start. Handlers
 * resize the main grid when the expander toggles, number grid rows through an unbound column, move
 * focus on Enter, and export the grid to an xlsx file. Leaving a field or unloading the control
 * calls into the view model. Closing depends on a LayerManager kept in Tag.
 */
using System.Windows;
using System.Windows.Input;
using Broker.GTD.R2.G40Components.ViewModels;
using BrokerDataClasses;
using CommonControl;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.GTD.R2.G40Components {
    /// <summary>
    /// Логика взаимодействия для eG40_r2.xaml
    /// </summary>
    public partial class eG40_r2 : System.Windows.Controls.UserControl {
        public System.Windows.UIElement DefaultElement => eCountryTO;

        public eG40_r2(eG40_R2ViewModel viewModel) {
            DataContext = viewModel;
            InitializeComponent();
            // Both the text box and the DocDate column editor use DateTime.MinValue as their
            // NullValue, so a bound MinValue is treated as empty rather than shown as a date.
            textBox2.NullValue = System.DateTime.MinValue;

            var edit = new DateEditSettings();
            edit.NullValue = System.DateTime.MinValue;
            clmDocDate.EditSettings = edit;
        }

        /// <summary>
        /// Tag must hold a LayerManager, otherwise the as-cast yields null and the call throws; the
        /// layer is chosen by this control's z-index, and LastLayerTypeName is cleared afterwards.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e) {
            (this.Tag as LayerManager).BackLayer(System.Windows.Controls.Panel.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }

        private void ClassKeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                if (Keyboard.FocusedElement != null) {
                    // The binding on the sender is refreshed before focus moves, so the order of
                    // these two calls matters.
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            eG40_R2ViewModel vm = DataContext as eG40_R2ViewModel;

            vm.G40.ClearEmpty();
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            if (e.Column.FieldName == "NumRow" && e.IsGetData) {
                // Row numbers come from the row handle, not the source index, so they follow the
                // grid's current order; a row whose handle is 0 shows 1.
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e) {
            gridMain.Height = 341;
        }

        private void expander1_Expanded_1(object sender, RoutedEventArgs e) {
            gridMain.Height = 523;
        }

        private void menu_Loaded(object sender, RoutedEventArgs e) {
            // Re-evaluated each time the menu loads, so Paste is enabled only while AppData.Buffer
            // holds something.
            itemPaste.IsEnabled = AppData.Buffer != null;
        }

        private void SaveGridToExl_Click(object sender, RoutedEventArgs e) {
            try {
                var viewModel = DataContext as eG40_R2ViewModel;

                // The name joins a millisecond timestamp and GoodyNum; if G40 is null or its
                // MainObject is not a GTDGoody, string.Format renders the null as an empty number.
                var dialog = new System.Windows.Forms.SaveFileDialog {
                    Filter = "*.xlsx|*.xlsx",
                    FileName = string.Format(
                        "DT_{0} - гр 40 товара №{1}",
                        System.DateTime.Now.ToString( "yyyyMMdd-HHmmssfff" ),
                        (viewModel.G40?.MainObject as GTDGoody)?.GoodyNum
                    )
                };
                if ( dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK )
                    return;

                Mouse.SetCursor( System.Windows.Input.Cursors.Wait );
                view.ExportToXlsx( dialog.FileName );
            } finally {
                // Runs on the cancel return and on an export exception too, so the wait cursor
                // never stays set.
                Mouse.SetCursor( System.Windows.Input.Cursors.Arrow );
            }
        }

        private void OnFieldLostFocus( object sender, RoutedEventArgs e ) {
            var vm = DataContext as eG40_R2ViewModel;
            if ( vm == null ) {
                return;
            }

            // Skipped silently when DataContext is not this view model type.
            vm.SetDocG40DefaultValuesIfNeeded();
        }
    }
}
