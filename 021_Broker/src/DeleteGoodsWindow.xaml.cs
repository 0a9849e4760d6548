using System.Collections.Generic;
using System.Windows;

namespace Broker
{
    /// <summary>
    /// Asks which goods to delete: all but the first, or the numbers typed ("2, 5, 7-9"). The first
    /// goods item is edited on the main page and is never offered, so numbers run from 2 to the
    /// goods count; the chosen numbers are left in pagestocopy.
    /// </summary>
    public partial class DeleteGoodsWindow : Window
    {
        private readonly int fGoodsCount;

        public List<int> pagestocopy = new List<int>();

        /// <param name="goodsCount">number of goods of the document</param>
        /// <param name="docType">the document whose goods are deleted (GTD, KDT...), shown in the title</param>
        public DeleteGoodsWindow(int goodsCount, string docType)
        {
            InitializeComponent();
            fGoodsCount = goodsCount;
            Title = "Удаление товаров (" + docType + ")";
            lRange.Text = "от 2 до " + goodsCount;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            pagestocopy.Clear();
            if (rbDeleteSelected.IsChecked == true)
            {
                foreach (string part in (ePages.Text ?? "").Split(',', ';', ' '))
                {
                    if (part.Trim().Length == 0)
                        continue;
                    string[] range = part.Split('-');
                    int from, to;
                    if (range.Length > 2 || !int.TryParse(range[0], out from) || !int.TryParse(range[range.Length - 1], out to)
                        || from > to || from < 2 || to > fGoodsCount)
                    {
                        MessageBox.Show(this, "Номера товаров должны быть числами от 2 до " + fGoodsCount + ": \"" + part.Trim() + "\"", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    for (int num = from; num <= to; num++)
                        pagestocopy.Add(num);
                }
            }
            DialogResult = true;
        }
    }
}
