using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Товар строки мер нетарифного регулирования: код ТН ВЭД и номера товаров с этим кодом.
    /// </summary>
    public class NRGoodyInfo
    {
        public string GoodyCode { get; set; }

        public List<int> GoodyNumList { get; } = new List<int>();

        /// <summary>
        /// Номера товаров через запятую, например "1, 3".
        /// </summary>
        public string GoodyNum
        {
            get { return string.Join(", ", GoodyNumList); }
        }
    }
}
