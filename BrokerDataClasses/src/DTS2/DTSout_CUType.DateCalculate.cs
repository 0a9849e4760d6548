using System;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        /// <summary>
        /// Дата, на которую пересчитаны стоимости ДТС-2 (курсы валют).
        /// </summary>
        public DateTime DateCalculate { get; set; }
    }
}
