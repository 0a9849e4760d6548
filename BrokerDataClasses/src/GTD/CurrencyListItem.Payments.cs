using System;

namespace BrokerDataClasses
{
    public partial class CurrencyListItem
    {
        /// <summary>
        /// Дата, на которую взят курс.
        /// </summary>
        public DateTime Date { get; set; }
    }
}
