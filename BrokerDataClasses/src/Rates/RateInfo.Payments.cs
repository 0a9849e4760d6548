using System;

namespace BrokerDataClasses
{
    public partial class RateInfo
    {
        /// <summary>
        /// Единица измерения специфической ставки (пусто - единица не выбрана).
        /// </summary>
        public Guid TaxUnitID { get; set; }
    }
}
