/*
 * Shows a list of RateControl items with a text search and hover effects. Typed input and key-up
 * rebuild the list filter from xSearch. An item matches when the search text is a case-insensitive
 * substring of its currency Alpha3 or of its shown name. Hovering over the update button swaps its
 * background between Base.blue and Base.grey, and icons dim to 0.8 opacity.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using CurrencyLibrary.Core;
using System.Windows.Media.Effects;
using System.Linq;

namespace CurrencyLibrary.ControlsUI
{
    public partial class ListOfCurrency : UserControl
    {
        public ListOfCurrency()
        {
            InitializeComponent();
            this.DataContext = This;
        }
        private void ImageBlur(object sender, MouseEventArgs e)
        {
            xUpdateRates.Background = Base.blue;
        }
        private void ImageDef(object sender, MouseEventArgs e)
        {
            xUpdateRates.Background = Base.grey;
        }

        private void Filter_Input(object sender, TextCompositionEventArgs e)
        {
            FilterNow();
        }

        private void Filter_KeyUp(object sender, KeyEventArgs e)
        {
            FilterNow();
        }

        private void Filter_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void FilterNow()
        {
            string searchText = (xSearch.Text);

            // Every item is cast to RateControl, so the list must hold only those.
            xCurrencyThumbContaier.Items.Filter = obj =>
            {
                var item = (RateControl)obj;
                var alf = item.Currency.Alpha3.ToLower();
                var name = item.xCurrencyValueName.Text.ToLower();
                return (alf.Contains(searchText.ToLower()) || name.Contains(searchText.ToLower()));
            };
        }

        private void IconBlur(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 0.8;
        }

        private void IconDef(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }

    }
}
