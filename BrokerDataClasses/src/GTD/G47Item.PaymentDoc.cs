using System;

namespace BrokerDataClasses
{
    public partial class G47Item
    {
        /// <summary>
        /// Курсы валют документа, которому принадлежит строка.
        /// </summary>
        public CurrencyList CurrencyList
        {
            get { return GetParentObject<GTD>()?.CurrencyList; }
        }

        /// <summary>
        /// Документ об уплате платежа строки.
        /// </summary>
        public string PaymentDoc { get; set; }

        /// <summary>
        /// Документ об уплате текстом, как он пишется в графу.
        /// </summary>
        public string PaymentDocstr { get; set; }

        /// <summary>
        /// Дата, на которую взят курс валюты ставки; null - дата документа.
        /// </summary>
        public DateTime? RateUseDate { get; set; }
    }
}
