using System.Windows;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// The notification to resolution 130 as it stands: the declarant, the date and the goods by subpoint of
    /// paragraph 6. The user may go back to the goods selection (GoToGoodsSelection) or close it.
    /// </summary>
    public partial class Notification130DetailsWindow : Window
    {
        public Notification130DetailsWindow(NotificationResolution130 notification)
        {
            InitializeComponent();
            tDeclarant.Text = "Декларант: " + notification.Declarant;
            tOrganization.Text = "Организация: " + notification.OrganizationName;
            tDate.Text = "Дата: " + notification.DateText;
            tCount.Text = "Выбрано товаров: " + notification.SelectedGoodsCount;
            listBlocks.ItemsSource = notification.Blocks;
        }

        /// <summary>
        /// The window was closed to change the goods selection.
        /// </summary>
        public bool GoToGoodsSelection { get; private set; }

        private void bGoodsSelection_Click(object sender, RoutedEventArgs e)
        {
            GoToGoodsSelection = true;
            Close();
        }
    }
}
