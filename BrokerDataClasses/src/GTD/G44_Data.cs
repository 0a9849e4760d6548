using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ графы 44.
    /// </summary>
    public partial class G44_Data : SaveObject
    {
        public G44_Data()
        {
        }

        /// <summary>
        /// Документ товара (или графы): владелец передаётся в MainObject.
        /// </summary>
        public G44_Data(SaveObject aMainObject)
        {
            MainObject = aMainObject;
        }

        [NeedSave]
        public string DocumentCode { get; set; }

        [NeedSave]
        public string DocumentName { get; set; }

        [NeedSave]
        public string DocumentNum { get; set; }

        [NeedSave]
        public DateTime DocumentDate { get; set; }

        [NeedSave]
        public DateTime DocumentStartDate { get; set; }

        [NeedSave]
        public DateTime DocumentEndDate { get; set; }

        /// <summary>
        /// Признак представления документа (PriznacModelDictionary); 0 - не указан.
        /// </summary>
        [NeedSave]
        public int PriznacDocNum { get; set; }

        [NeedSave]
        public string CountryCode { get; set; }

        [NeedSave]
        public DateTime PresentingLackingDate { get; set; }

        [NeedSave]
        public DateTime ProcessingPeriod { get; set; }

        [NeedSave]
        public decimal ProcessingGoodsCost { get; set; }

        /// <summary>
        /// Графа 8 ДТС-2: товары ДТС-2, к которым относится документ (номера через запятую или "Все товары").
        /// </summary>
        [NeedSave]
        public string DTS2GoodVal { get; set; }

        [NeedSave]
        public bool IsAllDTS2Goods { get; set; }

        /// <summary>
        /// Графа 8 ДТС-2: код таможенного органа, дата, регистрационный номер и номер товара прошлой ДТ.
        /// </summary>
        [NeedSave]
        public string PrevDocPost { get; set; }

        [NeedSave]
        public DateTime PrevDocDate { get; set; }

        [NeedSave]
        public string PrevDocRegId { get; set; }

        [NeedSave]
        public string PrevDTGoodVal { get; set; }

        /// <summary>
        /// Организация, выдавшая документ (документы о переработке).
        /// </summary>
        [NeedSave]
        public string OrganizationName { get; set; }

        [NeedSave]
        public string ShortName { get; set; }

        [NeedSave]
        public string OrganizationLanguage { get; set; }

        [NeedSave]
        public string IIN { get; set; }

        [NeedSave]
        public string BIN { get; set; }

        [NeedSave]
        public string ITN { get; set; }

        public Address PlaceProcessing { get; set; } = new Address();

        public Address AddressOrganization { get; set; } = new Address();

        public IdentityCard IdentityCardOrganization { get; set; } = new IdentityCard();

        /// <summary>
        /// Код валюты стоимости переработки в электронной копии: для документа 10014 - тенге (KZT, классификатор 2022).
        /// </summary>
        public string ElCurrencyCode
        {
            get { return DocumentCode == "10014" ? "KZT" : string.Empty; }
        }

        public string ElCurrencyCodeListId
        {
            get { return DocumentCode == "10014" ? "2022" : string.Empty; }
        }

        /// <summary>
        /// Строка пустая по смыслу: нет ни кода, ни наименования, ни номера документа.
        /// </summary>
        public bool IsLogicalEmpty
        {
            get
            {
                return string.IsNullOrEmpty(DocumentCode) && string.IsNullOrEmpty(DocumentName) && string.IsNullOrEmpty(DocumentNum);
            }
        }

        /// <summary>
        /// Новая строка готова к правке: дальше её изменения обрабатываются.
        /// </summary>
        public void Init()
        {
            EndLoad();
        }

        /// <summary>
        /// Копирует поля документа, вместе с адресами и удостоверением организации. Запись справочника кодов
        /// документов (выбор кода в редакторе графы) даёт код и наименование документа.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is Spr.sprDocumentCodeRec rec)
            {
                DocumentCode = rec.Code;
                DocumentName = rec.Name;
                return;
            }
            base.Assign(source);
            if (source is G44_Data data)
            {
                PlaceProcessing.Assign(data.PlaceProcessing);
                AddressOrganization.Assign(data.AddressOrganization);
                IdentityCardOrganization.Assign(data.IdentityCardOrganization);
            }
        }

        /// <summary>
        /// Строка ничем не заполнена.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(DocumentCode) && string.IsNullOrWhiteSpace(PrevDocPost)
                && string.IsNullOrWhiteSpace(PrevDocRegId) && string.IsNullOrWhiteSpace(PrevDTGoodVal)
                && PrevDocDate == DateTime.MinValue;
        }
    }
}
