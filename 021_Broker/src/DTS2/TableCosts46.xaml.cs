/*
 * Code-behind of the methods 4 and 6 cost table. Assigning TableCosts binds each numeric field to
 * the goods' method 4/6 calculation (the basis, the deductions and the declared quantity) or to
 * the goods item itself. It also binds the allocation combos to entries of the table's List.
 * ControlKeyDown turns Enter into a move to the next field.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.DTS2
{
    /// <summary>
    /// TableCosts46.xaml 的交互逻辑
    /// </summary>
    public partial class TableCosts46 : UserControl
    {
        /// <summary>
        /// Stays null until the TableCosts setter runs; nothing on the page is bound before then.
        /// </summary>
        BrokerDataClasses.DTS2.TableCosts fTableCosts;

        public TableCosts46()
        {
            InitializeComponent();
        }

        public BrokerDataClasses.DTS2.TableCosts TableCosts
        {
            get
            {
                return fTableCosts;
            }
            set
            {
                fTableCosts = value;

                // A null value is only stored, and no bindings are made for it.
                if (fTableCosts != null)
                {
                    // Two-way, so a value typed into g11 is written straight back into the method
                    // 4/6 basis.
                    g11.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("IdenticalDealNationalPrice") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.Method46Basis, Mode = System.Windows.Data.BindingMode.TwoWay });
                    // g12 through g15 bind two-way to four separate properties of the same
                    // deduction object.
                    g12.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("AgentCharge") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g13.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("UnionTransportCharge") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g14.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("UnionTaxPayment") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction, Mode = System.Windows.Data.BindingMode.TwoWay });
                    g15.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("ProcessingAddedCost") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction, Mode = System.Windows.Data.BindingMode.TwoWay });
                    // One-way, so the total deduction is only shown and cannot be edited on this
                    // page.
                    g16.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("TotalDeductionAmount") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction, Mode = System.Windows.Data.BindingMode.OneWay });
                    // The declared goods quantity is one-way as well: it is shown, not entered
                    // here.
                    g17.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("QuantityGoods") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod46.DeclaratedGoodsQuantity, Mode = System.Windows.Data.BindingMode.OneWay });
                    // g18a and g18b show the goods' declared customs cost in national currency and
                    // in dollars, both read-only.
                    g18a.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("NationalDeclaredCustomsCost") { Source = fTableCosts.Goods, Mode = System.Windows.Data.BindingMode.OneWay });
                    g18b.SetBinding(CommonControl.NumericEdit.EditValueProperty,
                        new System.Windows.Data.Binding("DollarDeclaredCustomsCost") { Source = fTableCosts.Goods, Mode = System.Windows.Data.BindingMode.OneWay });

                    // List entries 0 to 4 go to cb11 through cb15 and entry 6 to cb17; entry 5
                    // gets no combo. Indexing entry 6 needs at least seven entries in List.
                    TableCostsWindow.BindingAllocationAlgorithm(cb11, fTableCosts.List[0]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12, fTableCosts.List[1]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb13, fTableCosts.List[2]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14, fTableCosts.List[3]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb15, fTableCosts.List[4]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb17, fTableCosts.List[6]);
                }
            }
        }

        void ControlKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next element in tab order. Marking the event handled stops
            // any further processing of the key, and every other key passes through untouched.
            if (e.Key == Key.Return)
            {
                ((System.Windows.UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }
        }
    }
}
