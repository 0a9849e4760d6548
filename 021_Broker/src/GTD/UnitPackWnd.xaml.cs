/*
 * Dialog built over a GoodsPacking object that shows a BindingList of UnitPackItem in listBox and
 * reports OK or Cancel through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using CommonLib;
using CommonControl;
using BrokerDataClasses;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for UnitPackWnd.xaml
    /// </summary>
    public partial class UnitPackWnd : Window
    {
        BindingList<UnitPackItem> fList;       //Список кодов видов упаковки
        BrokerDataClasses.GoodsPacking fData; //Данные о товаре

        /// <summary>
        /// Конструктор
        /// </summary>
        public UnitPackWnd(BrokerDataClasses.GoodsPacking data)
        {
            fData = data;
            InitializeComponent();
            // The list is created after InitializeComponent, because listBox only exists once the
            // XAML is loaded.
            fList = new BindingList<UnitPackItem>();
            listBox.ItemsSource = fList;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and hands false or true
            // to its caller.
            this.DialogResult = false;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
