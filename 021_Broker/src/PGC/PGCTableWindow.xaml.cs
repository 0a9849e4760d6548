using System.ComponentModel;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.PaymentGuaranteeCalculation;

namespace Broker.PGC
{
    /// <summary>
    /// The goods table of a payment guarantee calculation beside its cost table.
    /// </summary>
    public partial class PGCTableWindow : Window
    {
        private BindingList<PGCGoody> fDataSource;

        public PGCTableWindow(TableCosts tableCosts)
        {
            InitializeComponent();
            TableCosts = tableCosts;
        }

        /// <summary>
        /// The cost table of the calculation the goods belong to.
        /// </summary>
        public TableCosts TableCosts { get; }

        public BindingList<PGCGoody> DataSource
        {
            get { return fDataSource; }
            set
            {
                fDataSource = value;
                grid.ItemsSource = value;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
