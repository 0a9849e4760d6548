/*
 * Holds the currency data for a DTS record: the contract currency and its rate, a USD rate, an
 * indirect currency, and one CurrencyRateType per cost item. The names of those rate objects match
 * the method-1 indirect payment, additional sums and deductions.
 */
using System;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSCurrencyRateType
    {
        public string CurrencyCode { get; set; }
        public string CurrencyContractCode { get; set; }
        public decimal CurrencyContractRate { get; set; }
        public decimal USDRate { get; set; }
        public int CurrencyQuantity { get; set; }
        public string IndirectCurrencyCode { get; set; }
        public decimal IndirectCurrencyRate { get; set; }
        
        /// <summary>
        /// Each rate object below may be null independently, and nothing here requires one for each
        /// nonzero amount.
        /// </summary>
        public CurrencyRateType IndirectRate { get; set; }
        public CurrencyRateType AgentBonusRate { get; set; }
        public CurrencyRateType PackageExpensesRate { get; set; }
        public CurrencyRateType StoreRate { get; set; }
        public CurrencyRateType ProductionToolkitRate { get; set; }
        public CurrencyRateType WorkingStockRate { get; set; }
        public CurrencyRateType DesignPaymentRate { get; set; }
        public CurrencyRateType IntellectualPropertyPaymentRate { get; set; }
        public CurrencyRateType SellerIncomeRate { get; set; }
        public CurrencyRateType BorderTransportChargesRate { get; set; }
        public CurrencyRateType LoadChargesRate { get; set; }
        public CurrencyRateType InsuranceChargesRate { get; set; }
        public CurrencyRateType BuildingRate { get; set; }
        public CurrencyRateType UnionTransportChargeRate { get; set; }
        public CurrencyRateType UnionTaxPaymentRate { get; set; }

        public DateTime CurrencyDate { get; set; }

        /// <summary>
        /// The 61-suffixed deal currency fields are separate from CurrencyContractCode and
        /// CurrencyContractRate, and nothing copies one into the other.
        /// </summary>
        public string DealCurrencyCode61 { get; set; }
        public decimal DealCurrencyRate61 { get; set; }
        public CurrencyListType CurrencyList { get; set; }
    }
}
