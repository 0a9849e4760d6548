using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Picks the total goods item a new list goods item belongs to: the document's goods that
    /// are totals of a list, in goods-number order.
    /// </summary>
    public partial class SelectTotalGoodyWindow : Window
    {
        public SelectTotalGoodyWindow(BrokerDataClasses.GTD data)
        {
            InitializeComponent();
            lbGoodys.ItemsSource = data.Goodys.Where(s => s.IsTotalGoody).OrderBy(s => s.GoodyNum).ToList();
            if (lbGoodys.Items.Count > 0)
                lbGoodys.SelectedIndex = 0;
        }

        /// <summary>
        /// The chosen total goods item; null until OK.
        /// </summary>
        public GTDGoody SelectedGoody { get; private set; }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            Select();
        }

        private void lbGoodys_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Select();
        }

        private void Select()
        {
            SelectedGoody = lbGoodys.SelectedItem as GTDGoody;
            if (SelectedGoody == null)
            {
                MessageBox.Show(this, "Выберите итоговый товар.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            DialogResult = true;
        }
    }
}
