/*
 * A user control edits the DTSMethod236 part of the customs cost calculation for the Goods of a
 * TableCosts. Assigning TableCosts wires every editor in code. Input fields bind two-way to the
 * DTSMethod236 sub-objects, while totals and the declared customs cost bind one-way. Allocation
 * combos are attached to entries of TableCosts.List through
 * TableCostsWindow.BindingAllocationAlgorithm. ControlKeyDown makes Enter move focus to the next
 * control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses.DTS2;
using DevExpress.Xpf.Editors;

namespace Broker.DTS2
{
    public partial class TableCosts236 : UserControl
    {
        /// <summary>
        /// Holds the last assigned TableCosts; the editors stay bound to objects reached through it
        /// at assignment time.
        /// </summary>
        private TableCosts fTableCosts;
        public TableCosts236()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each assignment rebinds every editor. SetBinding replaces any earlier binding on the
        /// same property, so reassigning switches the whole form to the new object.
        /// </summary>
        public TableCosts TableCosts
        {
            get
            {
                return fTableCosts;
            }
            set
            {
                fTableCosts = value;
                // A null value is stored, but the previous bindings stay in place, so the editors
                // keep showing the old data.
                if (fTableCosts != null)
                {
                    // Each Source is the object found when this runs, not a path from fTableCosts.
                    // If Method2Basis, Method2DealCorrect or the quantity objects are replaced
                    // later, the editors stay on the old instances. A null anywhere in the
                    // Goods.DTS_CUCustomsCostCalculation.DTSMethod236 chain throws
                    // NullReferenceException here.
                    g11.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("IdenticalDealNationalAmount") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2Basis, Mode = BindingMode.TwoWay });
                    g12a.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("MinusQuantityCorrect") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g12b.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("MinusCommerceCorrect") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g12v.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("MinusBorderTransportCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g12g.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("MinusLoadCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g12d.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("MinusInsuranceCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    // OneWay makes this editor display-only: it shows the source value, and user
                    // edits are never written back.
                    g13.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("MinusTotalSum") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.OneWay });
                    g14a.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("PlusQuantityCorrect") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g14b.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("PlusCommerceCorrect") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g14v.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("PlusBorderTransportCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g14g.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("PlusLoadCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g14d.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("PlusInsuranceCharges") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.TwoWay });
                    g15.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("PlusTotalSum") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.OneWay });
                    g16.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("TotalDealCorrect") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect, Mode = BindingMode.OneWay });
                    // g17a and g17b bind the same property name, QuantityGoods, on two different
                    // objects: the identical-goods quantity and the declared-goods quantity.
                    g17a.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("QuantityGoods") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.IdenticalGoodsQuantity, Mode = BindingMode.TwoWay });
                    g17b.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("QuantityGoods") { Source = fTableCosts.Goods.DTS_CUCustomsCostCalculation.DTSMethod236.DeclaratedGoodsQuantity, Mode = BindingMode.TwoWay });
                    // The declared customs cost in national currency and in dollars comes straight
                    // from Goods, one-way.
                    g18a.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("NationalDeclaredCustomsCost") { Source = fTableCosts.Goods, Mode = BindingMode.OneWay });
                    g18b.SetBinding(CommonControl.NumericEdit.EditValueProperty, new Binding("DollarDeclaredCustomsCost") { Source = fTableCosts.Goods, Mode = BindingMode.OneWay });
                    // Count the rows g11, g12a to g12d, g13, g14a to g14d, g15, g16, g17a and g17b
                    // from 0 and each combo's List index matches its row. The skipped indices 6,
                    // 12 and 13 fall on the one-way totals g13, g15 and g16. List therefore needs
                    // at least 16 entries.
                    TableCostsWindow.BindingAllocationAlgorithm(cb11, fTableCosts.List[0]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12a, fTableCosts.List[1]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12b, fTableCosts.List[2]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12v, fTableCosts.List[3]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12g, fTableCosts.List[4]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb12d, fTableCosts.List[5]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14a, fTableCosts.List[7]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14b, fTableCosts.List[8]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14v, fTableCosts.List[9]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14g, fTableCosts.List[10]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb14d, fTableCosts.List[11]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb17a, fTableCosts.List[14]);
                    TableCostsWindow.BindingAllocationAlgorithm(cb17b, fTableCosts.List[15]);
                }
            }
        }

        /// <summary>
        /// Turns Enter into forward focus navigation from the element that raised the key. Setting
        /// Handled keeps the Enter key from reaching later handlers.
        /// </summary>
        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (e.OriginalSource as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }
    }
}
