/*
 * Shows a cost table in WPF that is backed by a TableCosts object. Assigning the TableCosts
 * property wires twelve numeric editors two-way to the Method56Basis object reached through its
 * Goods. The same assignment wires two editors one-way to totals on Goods, and hands twelve combo
 * boxes to TableCostsWindow together with the matching entries of its List. Pressing Enter in a
 * handled control moves focus to the next control, so the table can be filled in from the
 * keyboard.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.DTS2
{
    /// <summary>
    /// TableCosts56.xaml 的交互逻辑
    /// </summary>
    public partial class TableCosts56 : UserControl
    {
        /// <summary>
        /// Backing store for TableCosts; it is null until the property is first assigned.
        /// </summary>
        BrokerDataClasses.DTS2.TableCosts fTableCosts;

        /// <summary>
        /// Only builds the XAML tree; no bindings exist until TableCosts is set.
        /// </summary>
        public TableCosts56()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Editors and combo boxes stay unbound until a non-null value is assigned here.
        /// </summary>
        public BrokerDataClasses.DTS2.TableCosts TableCosts
        {
            get
            {
                return fTableCosts;
            }
            set
            {
                // The value is stored even when null, but then the block below is skipped. Any
                // bindings from an earlier assignment are left in place.
                fTableCosts = value;

                // A non-null value must have Goods, DTS_CUCustomsCostCalculation, DTSMethod56 and
                // Method56Basis reachable along the whole chain, or the first SetBinding throws.
                if (fTableCosts != null)
                {
                    // Editors g11 through g16 take their values from Method56Basis by property
                    // name. TwoWay mode writes user edits straight back into that object. A name
                    // that Method56Basis lacks leaves the editor empty rather than throwing, as
                    // WPF reports such errors only in trace output.
                    g11.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("ProductionStoreExpense") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g11a.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("PackageExpenses") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g11b.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("DesignPaymentProduction") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g12.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("GoodsCost") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g12a.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("StoreCost") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g12b.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("ProductionToolkitCost") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g12v.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("ConsumablesCost") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g12g.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("DesignPayment") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g13.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("CommerceExpense") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g14.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("BorderTransportCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g15.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("LoadCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g16.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("InsuranceCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    // These two totals are bound to Goods rather than Method56Basis, and OneWay
                    // makes them display-only. Values typed into them are not pushed back, but
                    // they refresh when the source raises change notification.
                    g17a.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("NationalDeclaredCustomsCost") { Source = fTableCosts.Goods, Mode = System.Windows.Data.BindingMode.OneWay });
                    g17b.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("DollarDeclaredCustomsCost") { Source = fTableCosts.Goods, Mode = System.Windows.Data.BindingMode.OneWay });

                    // Each combo box is paired by position with one List entry, in the same order
                    // as the editors above: cb11 with index 0 through cb16 with index 11. List
                    // therefore needs at least twelve entries, and reordering either side shifts
                    // every pairing after it.
                    TableCostsWindow.BindingAllocationAlgorithm(cb11, fTableCosts.List[0]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb11a, fTableCosts.List[1]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb11b, fTableCosts.List[2]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12, fTableCosts.List[3]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12a, fTableCosts.List[4]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12b, fTableCosts.List[5]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12v, fTableCosts.List[6]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12g, fTableCosts.List[7]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb13, fTableCosts.List[8]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14, fTableCosts.List[9]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb15, fTableCosts.List[10]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb16, fTableCosts.List[11]);
                }
            }
        }

        /// <summary>
        /// Handles key presses for the table's editors and turns Enter into a move to the next
        /// focusable control.
        /// </summary>
        void ControlKeyDown(object sender, KeyEventArgs e)
        {
            // Keys other than Return are left unhandled, so they pass on to the control's own
            // processing.
            if (e.Key == Key.Return)
            {
                ((System.Windows.UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Marking the event handled keeps the Enter press from reaching other handlers
                // further along the route.
                e.Handled = true;
                return;
            }
        }
    }
}
