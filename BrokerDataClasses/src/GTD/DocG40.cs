/*
 * Numeric fields of a column 40 row, read by the other parts for emptiness, Excel rounding and NDS
 * rates.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка графы 40 (предшествующий документ); MainObject - товар.
    /// </summary>
    public partial class DocG40 : SaveObject
    {
        public string TNVEDCode { get; set; }

        public decimal CustomsCost { get; set; }

        public decimal NetWeight { get; set; }

        public decimal NetWeightQuantity { get; set; }

        public bool IsCalculatable { get; set; }

        /// <summary>
        /// MinValue means no date; the date also picks the NDS rates.
        /// </summary>
        public DateTime DocDate { get; set; }

        public Quantity SupplementaryGoodsQuantity { get; set; } = new Quantity();
    }
}
