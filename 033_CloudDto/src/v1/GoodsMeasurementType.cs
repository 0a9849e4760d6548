namespace Cloud.Dto.v1
{
    /// <summary>
    /// Per-item quantities, weights, costs and the cost add-ons that match the ExpenseTableType
    /// totals by name. Decimal members read as 0 when absent.
    /// </summary>
    public class GoodsMeasurementType
    {
        /// <summary>
        /// Количество товаров
        /// </summary>
        public QuantityType GoodsQuantity1 { get; set; }
        /// <summary>
        /// Second quantity of the three. Its meaning is set by whoever fills it.
        /// </summary>
        public QuantityType GoodsQuantity2 { get; set; }

        /// <summary>
        /// Количество товаров для расчетов при таможенном оформлении
        /// </summary>
        public QuantityType GoodsQuantity3 { get; set; }

        /// <summary>
        /// Электрическая энергия, полученная
        /// </summary>
        public QuantityType ElectricalEnergReceived { get; set; }

        /// <summary>
        /// Электрическая энергия, переданная
        /// </summary>
        public QuantityType ElectricalEnergGiven { get; set; }

        /// <summary>
        /// Вес брутто товаров
        /// </summary>
        public decimal GrossWeightQuantity { get; set; }

        /// <summary>
        /// Вес нетто товаров
        /// </summary>
        public decimal NetWeightQuantity { get; set; }
        /// <summary>
        /// Вес нетто товаров
        /// </summary>
        public decimal NetWeightQuantity2 { get; set; }
        /// <summary>
        /// Стоимость товаров по счету иностранного контрагента в валюте счета
        /// </summary>
        public decimal OriginalInvoiceCost { get; set; }

        /// <summary>
        /// Фактурная стоимость товаров
        /// </summary>
        public decimal InvoicedCost { get; set; }

        /// <summary>
        /// Таможенная стоимость товаров
        /// </summary>
        public decimal CustomsCost { get; set; }

        /// <summary>
        /// Статистическая стоимость
        /// </summary>
        public decimal StatisticalCost { get; set; }

        /// <summary>
        /// 7А(сумма колонок 7-7Г)
        /// </summary>
        public decimal AgentBonus { get; set; }

        /// <summary>
        /// 7Б (колонка 7Д)
        /// </summary>
        public decimal PackageExpenses { get; set; }

        /// <summary>
        /// 7В (колонка 7Е)
        /// </summary>
        public decimal StoreCost { get; set; }

        /// <summary>
        /// 8А (колонка 35)
        /// </summary>
        public decimal ProductionToolkitCost { get; set; }

        /// <summary>
        /// 8Б (колонки 8-8В)
        /// </summary>
        public decimal WorkingStockCost { get; set; }

        /// <summary>
        /// 9А (колонка 9)
        /// </summary>
        public decimal DesignPayment { get; set; }

        /// <summary>
        /// 9Б (колонка 9А)
        /// </summary>
        public decimal IntellectualPropertyPayment { get; set; }

        /// <summary>
        /// 9В (колонка 9Б)
        /// </summary>
        public decimal SellerIncome { get; set; }

        /// <summary>
        /// 17.1
        /// </summary>
        public decimal BorderTransportCharges { get; set; }

        /// <summary>
        /// 17.2
        /// </summary>
        public decimal LoadCharges { get; set; }

        /// <summary>
        /// 17.3
        /// </summary>
        public decimal InsuranceCharges { get; set; }

        /// <summary>
        /// Сумма начислений, увеличивающих или уменьшающих таможенную стоимость без учета вычетов, линия 18
        /// </summary>
        public decimal BuildingAmount { get; set; }

        /// <summary>
        /// 23А
        /// </summary>
        public decimal UnionTransportCharge { get; set; }

        /// <summary>
        /// 23Б
        /// </summary>
        public decimal UnionTaxPayment { get; set; }

        /// <summary>
        /// 11/ex
        /// </summary>
        public decimal CostEX11 { get; set; }
    }
}
