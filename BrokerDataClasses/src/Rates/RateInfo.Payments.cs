using System;

namespace BrokerDataClasses
{
    public partial class RateInfo
    {
        /// <summary>
        /// Единица измерения специфической ставки (пусто - единица не выбрана).
        /// </summary>
        public Guid TaxUnitID { get; set; }

        /// <summary>
        /// Дополнительный код ставки каталога (код пошлины, акциза), с которым она применяется в графе 47.
        /// </summary>
        public string AddCode { get; set; }
    }
}
