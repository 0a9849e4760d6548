/*
 * Models an expense table as JSON: a dts block with currency, yes/no columns, descriptions and
 * invoice documents, then place name, invoice cost and weight totals, the cost mode and direction,
 * and a run of charge lines. Every charge line uses TotalValue, so each one carries its own
 * currency code, amount and allocation algorithm instead of sharing one currency with the table.
 * System.Text.Json binds the classes by the key strings in the attributes, so renaming a C#
 * property keeps the wire format, but changing an attribute string breaks existing JSON.
 */
using System;
using System.Text.Json.Serialization;

namespace Cloud.Dto.v2
{
    /// <summary>
    /// The decimal totals here default to zero when their key is absent, so after deserialization a
    /// real zero cannot be told apart from a missing value.
    /// </summary>
    public class ExpenseTable
    {
        /// <summary>
        /// Null when the dts key is missing, so code that reads DTS must check for null before
        /// reaching its columns or invoice documents.
        /// </summary>
        [JsonPropertyName("dts")]
        public ExpenseTableDTS DTS { get; set; }

        // TDTSPlace.NAME_CIVIL, TDECL35.VP15
        [JsonPropertyName("dts_place_name")]
        public string DTSPlaceName { get; set; }
        
        // TDTSPlace.TOTAL_COUNT
        [JsonPropertyName("total_original_invoice_cost")]
        public decimal TotalOriginalInvoiceCost { get; set; }

        // TDECL35.SUM_STAT_LIMIT_TAX_SIGN
        [JsonPropertyName("sum_stat_charges_and_deductions")]
        public decimal SumStatChargesAndDeductions { get; set; }

        // TGoodsInvoice.EX1
        [JsonPropertyName("sum_stat_weight")]
        public decimal SumStatWeight { get; set; }

        // TDECL35.GROSS_WEIGHT_BY
        [JsonPropertyName("total_weight_brutto")]
        public decimal TotalWeightBrutto { get; set; }

        // TDECL35.NET_WEIGHT_BY
        [JsonPropertyName("total_weight_netto")]
        public decimal TotalWeightNetto { get; set; }

        [JsonPropertyName("calc_cost_mode")]
        public CalculationCostMode CalcCostMode { get; set; }

        [JsonPropertyName("direction")]
        public Direction Direction { get; set; }

        /// <summary>
        /// Each TotalValue charge line from here down is a separate object and stays null when its
        /// key is absent. AgentBonus through UnionTaxPayment, and TotalEx11, all share this shape.
        /// </summary>
        [JsonPropertyName("agent_bonus")]
        public TotalValue AgentBonus { get; set; }
        
        [JsonPropertyName("package_expenses")]
        public TotalValue PackageExpenses { get; set; }
        
        [JsonPropertyName("store_cost")]
        public TotalValue StoreCost { get; set; }
        
        [JsonPropertyName("production_toolkit_cost")]
        public TotalValue ProductionToolkitCost { get; set; }
        
        [JsonPropertyName("working_stock_cost")]
        public TotalValue WorkingStockCost { get; set; }
        
        [JsonPropertyName("design_payment")]
        public TotalValue DesignPayment { get; set; }
        
        [JsonPropertyName("intellectual_property_payment")]
        public TotalValue IntellectualPropertyPayment { get; set; }
        
        [JsonPropertyName("seller_income")]
        public TotalValue SellerIncome { get; set; }
        
        [JsonPropertyName("border_transport_charges")]
        public TotalValue BorderTransportCharges { get; set; }
        
        [JsonPropertyName("load_charges")]
        public TotalValue LoadCharges { get; set; }
       
        [JsonPropertyName("insurance_charges")]
        public TotalValue InsuranceCharges { get; set; }
        
        [JsonPropertyName("building_amount")]
        public TotalValue BuildingAmount { get; set; }
        
        [JsonPropertyName("union_transport_charge")]
        public TotalValue UnionTransportCharge { get; set; }
        
        [JsonPropertyName("union_tax_payment")]
        public TotalValue UnionTaxPayment { get; set; }
        
        /// <summary>
        /// The key total_ex11 must match exactly as written, because readers bind by that string
        /// and not by the property name.
        /// </summary>
        [JsonPropertyName("total_ex11")]
        public TotalValue TotalEx11 { get; set; }
    }

    /// <summary>
    /// Groups the dts part of the table. The boolean columns 7a to 9c are independent flags that
    /// each default to false, so the class itself lets several be set at once.
    /// </summary>
    public class ExpenseTableDTS
    {
        /// <summary>
        /// CurrencyInfo is the same type CurrencyList uses for its rate entries, so one currency
        /// shape serves both payloads.
        /// </summary>
        [JsonPropertyName("currency")]
        public CurrencyInfo Currency { get; set; }

        // TPay35.TO_CASH_DESK_SIGN
        [JsonPropertyName("column_7a")]
        public bool Column7A { get; set; }

        // TPay35.DELAY_SIGN
        [JsonPropertyName("column_7b")]
        public bool Column7B { get; set; }

        // TPay35.OTHER_MODE_SIGN
        [JsonPropertyName("column_7c")]
        public bool Column7C { get; set; }

        // TColAgreementTuK90.DESCRIPTION
        [JsonPropertyName("column_7c_description")]
        public string Column7CDescription { get; set; }

        // TPCTUMODE.UNDER_VALUE_PRICE_SIGN
        [JsonPropertyName("column_8a")]
        public bool Column8A { get; set; }

        // TPCTUMODE.DEEM_PRICE_SIGN
        [JsonPropertyName("column_8b")]
        public bool Column8B { get; set; }

        //TPCTUMODE
        [JsonPropertyName("limitation_description")]
        public string LimitationDescription { get; set; }

        // TPCTUMODE.TWO_TRADE_SALE_INDICATOR
        [JsonPropertyName("column_9a")]
        public bool Column9A { get; set; }

        // TPCTUMODE.MONETARY_OBLIG_INDICATOR
        [JsonPropertyName("column_9b")]
        public bool Column9B { get; set; }

        // TPCTUMODE.TRADEMARK_INDICATOR
        [JsonPropertyName("column_9c")]
        public bool Column9C { get; set; }

        // (TWarantyDocs.DOC_NAME, ' ', TWarantyDocs.DOC_NUM)
        [JsonPropertyName("payment_description")]
        public string PaymentDescription { get; set; }

        // TPCTUMODE.PAYMENT_DESCRIPTION
        [JsonPropertyName("payment_condition_description")]
        public string PaymentConditionDescription { get; set; }
        
        /// <summary>
        /// Columns 17 and 18 are free strings with no format imposed here, and each is null when
        /// its key is absent.
        /// </summary>
        [JsonPropertyName("column_17")]
        public string Column17 { get; set; }
        
        [JsonPropertyName("column_18")]
        public string Column18 {get;set;}

        /// <summary>
        /// Null when the key is absent, and an empty array when the JSON holds []. Each element
        /// gives one document's mode code, name, number and date.
        /// </summary>
        [JsonPropertyName("invoice_documents")]
        public DTSInvoiceDocument[] InvoiceDocuments { get; set; }
    }

    public class DTSInvoiceDocument
    {
        // TDOC_MODE.NAME_MODE
        [JsonPropertyName("document_mode_code")]
        public string DocumentModeCode { get; set; }

        // TINVOICE_DOCS.DOC_NAME
        [JsonPropertyName("document_name")]
        public string DocumentName { get; set; }

        // TINVOICE_DOCS.DOC_NUM
        [JsonPropertyName("document_number")]
        public string DocumentNumber { get; set; }

        // TINVOICE_DOCS.DOC_DATE
        [JsonPropertyName("document_date")]
        public DateTime DocumentDate { get; set; }
    }

    /// <summary>
    /// One charge amount with its currency code and allocation algorithm. If their keys are
    /// missing, Value defaults to zero while CurrencyCode stays null.
    /// </summary>
    public class TotalValue
    {
        // TColLimitationTax.CURRENCY_CODE
        [JsonPropertyName("currency_code")]
        public string CurrencyCode { get; set; }

        // TColLimitationTax.SUMM
        [JsonPropertyName("value")]
        public decimal Value { get; set; }

        // TLimitationTax.ALGORITM_CODE
        [JsonPropertyName("allocation_algorithm")]
        public AllocationAlgorithm AllocationAlgorithm { get; set; }
    }
}
