/*
 * An excise stamp entry view in which the series, first number and last number editors follow the
 * application's lowercase setting. That setting is reapplied whenever the print properties report
 * a change to AllowLowerCase. Releasing Enter refreshes the sender's binding and moves focus
 * onward, and it closes the layer first when both the series and the first number are empty. On
 * unload, the handler attached in the constructor is removed and empty excise rows are cleared.
 */
using System;
using Broker.GTD.R2.G31Components.ViewModels;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.GTD.R2.G31Components.Views {
    public partial class eExcise_r2 {
        /// <summary>
        /// Casing is applied after InitializeComponent because the three editors exist only once
        /// the markup has been loaded.
        /// </summary>
        public eExcise_r2(eExciseR2ViewModel data) {
            InitializeComponent();
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
            SetCharacterCasing();
            this.DataContext = data;
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "AllowLowerCase") {
                SetCharacterCasing();
            }
        }

        private void SetCharacterCasing() {
            var character = AppData.Properties.PrintProperty.GetCharacterCasing();
            eExciseSerieses.CharacterCasing = character;
            eExciseFirstNumber.CharacterCasing = character;
            eExciseLastNumber.CharacterCasing = character;
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            if ("NumRow" == e.Column.FieldName && e.IsGetData) e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        private void button1_Click(object sender, RoutedEventArgs e) {
            (this.Tag as LayerManager)?.BackLayer(Panel.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }
        private void ClassKeyUp(object sender, KeyEventArgs e) {
            if (Key.Return == e.Key && null != Keyboard.FocusedElement) {
                if (String.IsNullOrEmpty(eExciseFirstNumber.Text) && String.IsNullOrEmpty(eExciseSerieses.Text)) {
                    button1_Click(null, null);
                }

                Utils.RefreshBinding(sender);
                var element = (UIElement)Keyboard.FocusedElement;
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        /// <summary>
        /// The handler must be detached because the application-wide print properties object would
        /// otherwise keep holding this view.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
            var vm = this.DataContext as eExciseR2ViewModel;
            vm.Excise.ClearEmpty();
        }

        /// <summary>
        /// Selecting all the text on focus lets typing replace the previous number outright.
        /// </summary>
        private void EExciseNumber_OnGotFocus(object sender, RoutedEventArgs e) {
            var txt = sender as TextEdit;
            if (txt != null) {
                txt.SelectAll();
            }
        }
    }
}
