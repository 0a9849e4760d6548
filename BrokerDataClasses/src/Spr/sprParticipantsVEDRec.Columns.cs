using System;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Колонки таблицы ParticipantsVED, которые показывают список и вкладка «Реквизиты» окна
    /// справочника: адрес и документ личности хранятся и в колонках записи (как БИН в ITN),
    /// реквизиты - своими колонками.
    /// </summary>
    public partial class sprParticipantsVEDRec
    {
        [NeedSave]
        public string PostalCode
        {
            get { return Address.PostalCode; }
            set { Address.PostalCode = value; }
        }

        [NeedSave]
        public string CountryCode
        {
            get { return Address.Country.Code; }
            set { Address.Country.Code = value; }
        }

        [NeedSave]
        public string CountryName
        {
            get { return Address.Country.Name; }
            set { Address.Country.Name = value; }
        }

        [NeedSave]
        public string Region
        {
            get { return Address.Region; }
            set { Address.Region = value; }
        }

        [NeedSave]
        public string City
        {
            get { return Address.City; }
            set { Address.City = value; }
        }

        [NeedSave]
        public string StreetHouse
        {
            get { return Address.StreetHouse; }
            set { Address.StreetHouse = value; }
        }

        [NeedSave]
        public string IdentityCardSeries
        {
            get { return IdentityCard.IdentityCardSeries; }
            set { IdentityCard.IdentityCardSeries = value; }
        }

        [NeedSave]
        public string IdentityCardNumber
        {
            get { return IdentityCard.IdentityCardNumber; }
            set { IdentityCard.IdentityCardNumber = value; }
        }

        [NeedSave]
        public DateTime IdentityCardDate
        {
            get { return IdentityCard.IdentityCardDate; }
            set { IdentityCard.IdentityCardDate = value; }
        }

        /// <summary>БИН/ИИН, ОКАТО и КАТО участника (казахстанский вид списка).</summary>
        [NeedSave]
        public string INN { get; set; }

        [NeedSave]
        public string OKATO { get; set; }

        [NeedSave]
        public string COATO { get; set; }

        /// <summary>Счета в тенге и в валюте, КБе, руководитель и главный бухгалтер.</summary>
        [NeedSave]
        public string TengeAccount { get; set; }

        [NeedSave]
        public string CurrencyAccount { get; set; }

        [NeedSave]
        public string KBe { get; set; }

        [NeedSave]
        public string Chief { get; set; }

        [NeedSave]
        public string Accountant { get; set; }

        /// <summary>Код защитной наклейки участника.</summary>
        [NeedSave]
        public string ProtectedLabelCode { get; set; }
    }
}
