/*
 * A dialog lists the goods of a GTD in a grid and offers a fixed list of valuation methods in a
 * combo. The method list is built in the constructor and handed to the combo only when the combo
 * loads. OK is refused until every goods item has a nonzero DTSMethod; Cancel sets DialogResult to
 * false.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using DevExpress.Xpf;

namespace Broker.DTS2
{
    public partial class GoodsMethodWindow : Window
    {
        private readonly BrokerDataClasses.GTD fData;
        /// <summary>
        /// IDs 2 to 5 stand alone, while 61 to 65 are 60 plus the base method number named in the
        /// text, so 63 is method 6 based on method 3.
        /// </summary>
        private readonly BindingList<DTSMethodInfo> fMethods;
        public GoodsMethodWindow(BrokerDataClasses.GTD data)
        {
            fData = data;
            InitializeComponent();
            fMethods = new BindingList<DTSMethodInfo>();
            fMethods.Add(new DTSMethodInfo { ID = 2, Name = "Метод 2" });
            fMethods.Add(new DTSMethodInfo { ID = 3, Name = "Метод 3" });
            fMethods.Add(new DTSMethodInfo { ID = 4, Name = "Метод 4" });
            fMethods.Add(new DTSMethodInfo { ID = 5, Name = "Метод 5" });
            fMethods.Add(new DTSMethodInfo { ID = 61, Name = "Метод 6 на основе метода 1" });
            fMethods.Add(new DTSMethodInfo { ID = 62, Name = "Метод 6 на основе метода 2" });
            fMethods.Add(new DTSMethodInfo { ID = 63, Name = "Метод 6 на основе метода 3" });
            fMethods.Add(new DTSMethodInfo { ID = 64, Name = "Метод 6 на основе метода 4" });
            fMethods.Add(new DTSMethodInfo { ID = 65, Name = "Метод 6 на основе метода 5" });
            grid.ItemsSource = data.Goodys;
        }

        /// <summary>
        /// DisplayMember and ValueMember are set before ItemsSource, so items show Name and yield
        /// ID as their value.
        /// </summary>
        private void combo_Loaded(object sender, RoutedEventArgs e)
        {
            combo.DisplayMember = "Name";
            combo.ValueMember = "ID";
            combo.ItemsSource = fMethods;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the first goods item whose DTSMethod is still 0, warns with its GoodyNum,
            // and returns without setting DialogResult, so the dialog stays open.
            for (int i = 0; i < fData.Goodys.Count; i++)
            {
                if (fData.Goodys[i].DTSMethod == 0)
                {
                    MessageBox.Show(this, "Выберите метод ДТС для товара №" + fData.Goodys[i].GoodyNum, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }


            DialogResult = true;
        }
    }
}
