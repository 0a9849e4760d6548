using System;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Товар КТС; у списочного товара TotalGoodyID - ID итогового.
    /// </summary>
    public partial class KTSGoody2 : GTDGoody
    {
        public Guid TotalGoodyID { get; set; }

        /// <summary>
        /// Пошлина по адвалорной ставке.
        /// </summary>
        public bool IsDutyAdvalor { get; set; }
    }
}
