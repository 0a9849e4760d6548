/*
 * Opens the product-info view with the given date, code, direction and regime copied into
 * `productInfo.Data`, and asks it to show the information at once only when `tnved` contains
 * non-blank text.
 */
using System;
using BrokerDataClasses.Service;
using System.Windows;

namespace Broker
{
    public partial class GoodsInfoWindow
    {
        public GoodsInfoWindow(DateTime date, string tnved, GoodsHelpDirection direction, string regime)
        {
            InitializeComponent();
            productInfo.Data.Date = date;
            productInfo.Data.Tnved = tnved;
            productInfo.Data.Direction = direction;
            productInfo.Data.Regime = regime;
            // A null, empty or whitespace code leaves the view filled but not shown.
            if (!string.IsNullOrWhiteSpace(tnved))
            {
                productInfo.ShowProductInfo(false);
            }
        }
    }
}
