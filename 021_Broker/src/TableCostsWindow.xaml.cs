using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.DTS2;

namespace Broker
{
    /// <summary>
    /// The DTS-2 cost table: the method's table control (methods 2, 3, 4, 5 and 6 on them) or, for
    /// method 1, the table's rows with their allocation; Allocate spreads the sums over the goods.
    /// </summary>
    public partial class TableCostsWindow : Window
    {
        private readonly TableCosts fTableCosts;

        public TableCostsWindow(TableCosts tableCosts)
        {
            InitializeComponent();
            fTableCosts = tableCosts;
            switch (TableCosts.MethodKey(tableCosts.Dts))
            {
                case "4":
                case "64":
                    content.Content = new DTS2.TableCosts46 { TableCosts = tableCosts };
                    break;
                case "5":
                case "65":
                    content.Content = new DTS2.TableCosts56 { TableCosts = tableCosts };
                    break;
                case "2":
                case "3":
                case "62":
                case "63":
                    content.Content = new DTS2.TableCosts236 { TableCosts = tableCosts };
                    break;
                default:
                    GridControl grid = new GridControl { ItemsSource = tableCosts.List };
                    grid.Columns.Add(new GridColumn { FieldName = "Path", Header = "Графа", ReadOnly = true, Width = 420 });
                    grid.Columns.Add(new GridColumn { FieldName = "AllocationAlgorithm", Header = "Распределение", Width = 160 });
                    content.Content = grid;
                    break;
            }
        }

        /// <summary>
        /// Fills the combo box with the allocation choices and binds it two-way to the row's algorithm.
        /// </summary>
        public static void BindingAllocationAlgorithm(ComboBoxEdit comboBox, TableCostsItem item)
        {
            comboBox.DisplayMember = "Name";
            comboBox.ValueMember = "Code";
            comboBox.ItemsSource = new[]
            {
                new { Code = AllocationAlgorithm.WeightBrutto, Name = "По весу брутто" },
                new { Code = AllocationAlgorithm.Cost, Name = "По стоимости" },
                new { Code = AllocationAlgorithm.Table, Name = "По таблице" },
            };
            comboBox.SetBinding(BaseEdit.EditValueProperty, new Binding("AllocationAlgorithm") { Source = item, Mode = BindingMode.TwoWay });
        }

        private void bAllocate_Click(object sender, RoutedEventArgs e)
        {
            fTableCosts.Allocate(true);
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
