using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    public partial class GoodsCondition
    {
        /// <summary>Срок переработки.</summary>
        public DateTime? ProcessingPeriod { get; set; }

        /// <summary>Норма выхода продуктов переработки.</summary>
        public string RateOutputGoods { get; set; }

        /// <summary>Номер документа об условиях переработки.</summary>
        public string DocNumber { get; set; }

        public DateTime? ProcessingDocDate { get; set; }

        /// <summary>Операции по переработке.</summary>
        public string OperationDesc { get; set; }

        /// <summary>Способ идентификации товаров в продуктах переработки.</summary>
        public string GoodsIdentification { get; set; }

        /// <summary>Место переработки.</summary>
        public string Place { get; set; }

        public Address AddressPlace { get; set; } = new Address();

        /// <summary>Лицо, осуществляющее переработку.</summary>
        public string OrganizationName { get; set; }

        public string ShortName { get; set; }

        public Address AddressOrganization { get; set; } = new Address();

        public ITN ITN { get; set; } = new ITN();

        public IdentityCard IdentityCard { get; set; } = new IdentityCard();

        /// <summary>Продукт переработки: код ТН ВЭД, описание и количество.</summary>
        public string TNVEDCode { get; set; }

        public string Description { get; set; }

        public GoodsQuantity GoodsQuantity { get; set; } = new GoodsQuantity();

        /// <summary>Замена товаров эквивалентными.</summary>
        public string Substitute { get; set; }

        /// <summary>Отходы и их текст для графы.</summary>
        public BindingList<ConditionsProduct> WasteProducts { get; set; } = new BindingList<ConditionsProduct>();

        public string WasteProductsStringValue { get; set; }

        /// <summary>Остатки и их текст для графы.</summary>
        public BindingList<ConditionsProduct> Heels { get; set; } = new BindingList<ConditionsProduct>();

        public string HeelsStringValue { get; set; }
    }
}
