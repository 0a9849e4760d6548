/*
 * Holds the contract terms: currency code, name and rate, trade country, deal codes, a delivery
 * term, totals for invoice amount, customs cost and weights, and two dates. The totals are
 * nullable decimals, so null stays distinct from zero. The currency rate is a plain decimal that
 * defaults to zero.
 */
using System;

namespace Cloud.Dto.v1
{
    public class MainContractTermType
    {
        public string ContractCurrencyCode { get; set; }
        public string ContractCurrencyName { get; set; }
        public decimal? TotalInvoiceAmount { get; set; }
        public decimal ContractCurrencyRate { get; set; }
        public string TradeCountryCode { get; set; }
        public string TradeCountryName { get; set; }
        public string DealFeatureCode { get; set; }
        public string DealNatureCode { get; set; }
        public DeliveryTermType DeliveryTerm { get; set; }
        public decimal? TotalCustCost { get; set; }
        public string CustCostCurrencyCode { get; set; }
        public DateTime RateCurrencyDate { get; set; }
        public DateTime DateCalculation { get; set; }
        public decimal? TotalGrossWeight { get; set; }
        public decimal? TotalNetWeight { get; set; }
    }
}
