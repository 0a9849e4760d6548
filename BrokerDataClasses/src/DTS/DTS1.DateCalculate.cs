using System;

namespace BrokerDataClasses.DTS
{
    public partial class DTS1
    {
        /// <summary>
        /// Дата, на которую пересчитаны стоимости ДТС (курсы валют).
        /// </summary>
        public DateTime DateCalculate { get; set; }
    }
}
