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
        /// Курсы валют, которым принадлежит курс.
        /// </summary>
        public CurrencyList Owner { get; }

        /// <summary>
        /// Валюта (ID записи справочника валют).
        /// </summary>
        public Guid CurrencyID { get; set; }

        /// <summary>
        /// Код и название страны валюты.
        /// </summary>
        public string CountryCode { get; set; }

        public string CountryName { get; set; }
    }
}
