/*
 * A modal dialog for unit packing. It is built around a GoodsPacking and shows a list that starts
 * empty. The OK and Cancel buttons set DialogResult, which closes the window and makes ShowDialog
 * return true or false.
 */
using System.Windows;
using System.ComponentModel;
namespace Broker.Transit {
    /// <summary>
    /// Логика взаимодействия для UnitPackWnd.xaml
    /// </summary>
    public partial class UnitPackWnd: Window {
        private BrokerDataClasses.GoodsPacking fData;
        private BindingList<BrokerDataClasses.UnitPackItem> fList;
        public UnitPackWnd(BrokerDataClasses.GoodsPacking data) {
            fData=data;
            InitializeComponent();
            // The list box is bound to a fresh list, so it opens empty whatever the packing data
            // already holds.
            fList=new BindingList<BrokerDataClasses.UnitPackItem>();
            listBox.ItemsSource=fList;
            }

        private void bCancel_Click(object sender,RoutedEventArgs e) {
            DialogResult=false;
            ;
            }

        private void bOk_Click(object sender,RoutedEventArgs e) {
            DialogResult=true;
            }
        }
    }
