namespace Cloud.Dto.v1
{
    /// <summary>
    /// Распределение таможенной стоимости
    /// </summary>
    public class ExpenseTableType
    {
        /// <summary>
        /// DTS-1 settings; null when absent.
        /// </summary>
        public ExpenseTableDTSType DTS1 { get; set; }

        /// <summary>
        /// Place name for the DTS.
        /// </summary>
        public string DTSPlaceName { get; set; }

        /// <summary>
        /// Стоимость товаров по счету с учетом всех корректировок
        /// </summary>
        public decimal TotalOriginalInvoiceCost { get; set; }

        /// <summary>
        /// Общее количество товаров с учетом количественного показателя
        /// </summary>
        public decimal SumStatChargesAndDeductions { get; set; }

        /// <summary>
        /// Общий вес нетто
        /// </summary>
        public decimal SumStatWeight { get; set; }

        /// <summary>
        /// Общий вес брутто
        /// </summary>
        public decimal TotalWeightBrutto { get; set; }

        /// <summary>
        /// Общий вес нетто для зачдеденения и пунктов начисления 17 и 18.
        /// Важно: пошлины считаются по другому показателю SumStatWeight
        /// </summary>
        public decimal TotalWeightNetto { get; set; }

        /// <summary>
        /// Метод расчета
        /// </summary>
        public CalculationCostMode CalcCostMode { get; set; }

        /// <summary>
        /// Направление
        /// </summary>
        public Direction Direction { get; set; }

        /// <summary>
        /// Each TotalValueType pairs a total with a currency and an allocation algorithm. The
        /// per-item shares sit in GoodsMeasurementType under the same name.
        /// </summary>
        public TotalValueType AgentBonus { get; set; }//агента 7А

        /// <summary>
        /// Total to allocate for packing.
        /// </summary>
        public TotalValueType PackageExpenses { get; set; }//упак 7Б

        /// <summary>
        /// Total to allocate for StoreCost.
        /// </summary>
        public TotalValueType StoreCost { get; set; }//экспедиторские 7В

        /// <summary>
        /// Total for ProductionToolkitCost.
        /// </summary>
        public TotalValueType ProductionToolkitCost { get; set; }//Даты объекты 8А

        /// <summary>
        /// Total for WorkingStockCost.
        /// </summary>
        public TotalValueType WorkingStockCost { get; set; }//Даты объекты 8Б

        /// <summary>
        /// Total for DesignPayment.
        /// </summary>
        public TotalValueType DesignPayment { get; set; }//Даты объекты 9А

        /// <summary>
        /// Total for IntellectualPropertyPayment.
        /// </summary>
        public TotalValueType IntellectualPropertyPayment { get; set; }//Даты объекты 9Б

        /// <summary>
        /// Total for SellerIncome.
        /// </summary>
        public TotalValueType SellerIncome { get; set; }//Даты объекты 9В

        /// <summary>
        /// Total for border transport charges.
        /// </summary>
        public TotalValueType BorderTransportCharges { get; set; }//17.1

        /// <summary>
        /// Total for load charges.
        /// </summary>
        public TotalValueType LoadCharges { get; set; }//17.2

        /// <summary>
        /// Total for insurance charges.
        /// </summary>
        public TotalValueType InsuranceCharges { get; set; }// 17.3

        /// <summary>
        /// Total for BuildingAmount.
        /// </summary>
        public TotalValueType BuildingAmount { get; set; }//18

        /// <summary>
        /// Total for UnionTransportCharge.
        /// </summary>
        public TotalValueType UnionTransportCharge { get; set; }//UnionTransportChargeAmount.Hidden

        /// <summary>
        /// Total for UnionTaxPayment.
        /// </summary>
        public TotalValueType UnionTaxPayment { get; set; }//UnionTaxPaymentAmount.Hidden

        /// <summary>
        /// Total matched to CostEX11 on items.
        /// </summary>
        public TotalValueType TotalEx11 { get; set; }
    }

    /// <summary>
    /// Модель для таблици
    /// </summary>
    public class TotalValueType
    {
        /// <summary>
        /// Currency of Value. Value is a plain decimal with no conversion done here.
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Amount before allocation; 0 when absent.
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// Enum choosing how Value is spread over the goods items.
        /// </summary>
        public AllocationAlgorithm AllocationAlgorithm { get; set; }
    }
}
