/*
 * Data holders: UslPriceL is one price row carrying two unit and price pairs plus an integer
 * period, and UslPeriod pairs a numeric id with a period label.
 */
using System.Windows;
using System.Windows.Controls;
using Core;

namespace Broker
{
    public class UslPriceL
    {
        public string TnvedCode { get; set; }
        public string Name { get; set; }
        public string country { get; set; }
        public string code { get; set; }
        public string EdIzm { get; set; }
        public decimal Price { get; set; }
        public string EdIzm1 { get; set; }
        public decimal Price1 { get; set; }

        public int period { get; set; }
    }
    public class UslPeriod
    {
        public int id { get; set; }
        public string period { get; set; }
        /// <summary>
        /// Returning the label lets list controls display it directly.
        /// </summary>
        public override string ToString()
        {
            return period;
        }
    }
}
