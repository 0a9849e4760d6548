using System;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class RateInfo
    {
        public Guid ID { get; set; }

        /// <summary>
        /// Код группы ТН ВЭД, к которой относится ставка: начало кода товара ("%" - базовая ставка для любого кода).
        /// </summary>
        public string GroupeCode { get; set; }

        /// <summary>
        /// Коды документов графы 44 через запятую, при которых применяется пониженная ставка НДС (пусто - документ не нужен).
        /// </summary>
        public string ReducedNdsDocCodes { get; set; }

        /// <summary>
        /// Признак исключения: такая ставка не применяется.
        /// </summary>
        public int HasException { get; set; }

        /// <summary>
        /// Начало и окончание действия ставки (DateTime.MinValue - без границы).
        /// </summary>
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Коды документов из ReducedNdsDocCodes без пробелов, в их порядке; пусто - пустой массив.
        /// </summary>
        public string[] ReducedNdsDocCodesList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ReducedNdsDocCodes))
                    return new string[0];
                return ReducedNdsDocCodes.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
            }
        }
    }
}
