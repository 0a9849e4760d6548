using System;

namespace BrokerDataClasses
{
    public partial class G40
    {
        /// <summary>
        /// С этой даты декларации (по дате декларации) документы графы 40 с кодом 4078 в 30.11 товара
        /// получают курсы USD и EUR на дату документа при импорте из Excel; для кода 4077 - всегда.
        /// Не задана (DateTime.MinValue) - с любой даты.
        /// </summary>
        public static DateTime CalcCurrencyForDocDate { get; set; }
    }
}
