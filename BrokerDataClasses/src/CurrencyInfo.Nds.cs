using System;

namespace BrokerDataClasses
{
    public partial class CurrencyInfo
    {
        public CurrencyInfo()
        {
        }

        public CurrencyInfo(CurrencyList owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Курсы валют документа, в которых стоит курс.
        /// </summary>
        public CurrencyList Owner { get; }

        public Guid CurrencyID { get; set; }

        /// <summary>
        /// Страна валюты (код и наименование).
        /// </summary>
        public string CountryCode { get; set; }

        public string CountryName { get; set; }
    }
}
