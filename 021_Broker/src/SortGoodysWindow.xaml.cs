using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Reorders the declaration's goods (and its list goods, which stay tied to their total goods by TotalGoodyID)
    /// by the box chosen; equal keys keep their order.
    /// </summary>
    public partial class SortGoodysWindow : Window
    {
        private readonly List<GTDGoody> fGoodys;
        private readonly List<GTDGoody> fListGoodys;

        public SortGoodysWindow(List<GTDGoody> goodys, List<GTDGoody> listGoodys)
        {
            InitializeComponent();
            fGoodys = goodys;
            fListGoodys = listGoodys;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            Sort(fGoodys);
            Sort(fListGoodys);
            DialogResult = true;
        }

        private void Sort(List<GTDGoody> goodys)
        {
            if (goodys == null || goodys.Count < 2)
                return;
            List<GTDGoody> sorted;
            if (rbCountry.IsChecked == true)
                sorted = Order(goodys, g => g.g34?.Code ?? "");
            else if (rbBrutto.IsChecked == true)
                sorted = Order(goodys, g => g.g35);
            else if (rbNetto.IsChecked == true)
                sorted = Order(goodys, g => g.g38);
            else
                sorted = Order(goodys, g => g.g33 ?? "");
            goodys.Clear();
            goodys.AddRange(sorted);
        }

        private List<GTDGoody> Order<TKey>(List<GTDGoody> goodys, Func<GTDGoody, TKey> key)
        {
            return (cbDescending.IsChecked == true ? goodys.OrderByDescending(key) : goodys.OrderBy(key)).ToList();
        }
    }
}
