/*
 * Holds one DTS record as a tree of plain get/set properties. It has a body, a currency-rate
 * block, three organization records, arrays for delivery terms, invoice documents, additional data
 * and currency payments, and an array of per-goods entries. No member carries logic, so any check
 * or total is left to the caller.
 */
using System;
using Cloud.Dto.v1;
using Cloud.SDK.Models.DTS.Goods;
using Cloud.SDK.Models.DTS.Main;

namespace Cloud.SDK.Models.DTS
{
    public class DTSType
    {
        public Guid Id { get; set; }
        public Guid DeclarationId { get; set; }

        public int DTSForm { get; set; }

        public DTSBodyType Body { get; set; }

        public DTSCurrencyRateType CurrencyRate { get; set; }

        public OrganizationType Seller { get; set; }
        public OrganizationType Bayer { get; set; }
        public OrganizationType Declarant { get; set; }

        public DeliveryTermType[] DeliveryTerm { get; set; }

        public DTSInvoiceDocumentsType[] InvoiceDocument { get; set; }

        public FilledPersonType FilledPerson { get; set; }

        public DTSAdditionalDataType[] AdditionalData { get; set; }

        public DTSCurrencyPaymentType[] CurrencyPayment { get; set; }

        public DTSGoodsType[] Goods { get; set; }
        /// <summary>
        /// Nothing here keeps GoodsKeys the same length or order as Goods, and both arrays stay
        /// null until set.
        /// </summary>
        public int[] GoodsKeys { get; set; }

        public Guid LocalUserId { get; set; }
        public string LocalUserName { get; set; }
    }

    public class DTSGoodsType
    {
        /// <summary>
        /// This Key and MainData.Key are separate fields, and nothing keeps them equal.
        /// </summary>
        public int Key { get; set; }

        public DTSGoodsCustomsCostType MainData { get; set; }
    }
}
