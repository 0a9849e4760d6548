using System.Text.Json.Serialization;

/* 
Интеграционный сервис таможни - Сервис сведений ГТД
 */
namespace Cloud.Dto.v2
{
    /// <summary>
    /// СВЕДЕНИЯ О ТОВАРЕ  (ПОЗИЦИИ ГТД)
    /// </summary>
    public class GoodsMeasurement
    {

        /// <summary>
        /// Учетный количественный показатель 1-ой заполненной графы 31.2 количества товара
        /// </summary>
        [JsonPropertyName("goods_quantity1")]
        public QuantityType GoodsQuantity1 { get; set; }

        /// <summary>
        /// Учетный количественный показатель 2-ой заполненной графы 31.2 количества товара
        /// </summary>
        [JsonPropertyName("goods_quantity2")]
        public QuantityType GoodsQuantity2 { get; set; }

        /// <summary>
        /// Учетный количественный показатель 3-ой заполненной графы 31.2 количества товара
        /// </summary>
        [JsonPropertyName("goods_quantity3")]
        public QuantityType GoodsQuantity3 { get; set;}

        /// <summary>
        /// Количество полученной электрической энергии
        /// </summary>
        [JsonPropertyName("electrical_energ_received")]
        public QuantityType ElectricalEnergReceived { get; set; }

        /// <summary>
        /// Количество выданной электрической энергии
        /// </summary>
        [JsonPropertyName("electrical_energ_given")]
        public QuantityType ElectricalEnergGiven { get; set; }

        /// <summary>
        /// 35 Количество товара с учетом упаковки: весового значения упаковочных материалов, вложений, принадлежностей, контейнеров для доставки ТПО.
        /// </summary>
        [JsonPropertyName("gross_weight_quantity")]
        public decimal GrossWeightQuantity { get; set; }


        /// <summary>
        /// 38 Масса нетто товара без учета упаковки: весового значения упаковочных материалов, вложений, принадлежностей, контейнеров для доставки ТПО
        /// </summary>
        [JsonPropertyName("net_weight_quantity")]
        public decimal NetWeightQuantity { get; set; }



        /// <summary>
        /// 38 Масса нетто товара без учета упаковки: весового значения упаковочных материалов, вложений, принадлежностей, контейнеров для доставки ТПО (на случай нескольких)
        /// </summary>
        [JsonPropertyName("net_weight_quantity2")]
        public decimal NetWeightQuantity2 { get; set; }

        /// <summary>
        /// 42 Первоначальная фактурная стоимость товара
        /// </summary>
        [JsonPropertyName("original_invoice_cost")]
        public decimal OriginalInvoiceCost { get; set; }

        /// <summary>
        /// 42 Фактурная стоимость товара
        /// </summary>
        [JsonPropertyName("invoice_cost")]
        public decimal InvoiceCost { get; set; }

        /// <summary>
        /// 45 Таможенная стоимость товара
        /// </summary>
        [JsonPropertyName("customs_cost")]
        public decimal CustomsCost { get; set; }

        /// <summary>
        /// Статистическая стоимость товара
        /// </summary>
        [JsonPropertyName("statistical_cost")]
        public decimal StatisticalCost { get; set;  }

        /// <summary>
        /// 41.1 Фактическое количество товара в единицах измерения
        /// </summary>
        [JsonPropertyName("quantity_fact")]
        public decimal QuantityFact { get; set; }

        /// <summary>
        /// 41.1 Единицы измерения, используемые для определения фактического количества товара
        /// </summary>
        [JsonPropertyName("quantity_fact_unit")]
        public Unit QuantityFactUnit { get; set; }

        /// <summary>
        /// 46.1 Стоимость материалов, использованных при дополнительной обработке
        /// </summary>
        [JsonPropertyName("material_cost")]
        public decimal MaterialCost { get; set; }

        /// <summary>
        /// 46.2 Выплаченное или подлежащее выплате комиссионное вознаграждение агента
        /// </summary>
        [JsonPropertyName("agent_bonus")]
        public decimal AgentBonus { get; set; }

        /// <summary>
        ///  46.3 Расходы по упаковке товара и по его помещению в упаковку
        /// </summary>
        [JsonPropertyName("package_expenses")]
        public decimal PackageExpenses { get; set; }

        /// <summary>
        /// 46.4 Расходы на хранение товара
        /// </summary>
        [JsonPropertyName("store_cost")]
        public decimal StoreCost { get; set; }

        /// <summary>
        /// 46.6 Стоимость инструментов, штампов, форм и других аналогичных предметов, использованных при производстве товара
        /// </summary>
        [JsonPropertyName("production_toolkit_cost")]
        public decimal ProductionToolkitCost { get; set; }

        /// <summary>
        /// 46.7 Стоимость оборудования, инвентаря, инструментов и других аналогичных товаров, потребленных в процессе производства товара
        /// </summary>
        [JsonPropertyName("working_stock_cost")]
        public decimal WorkingStockCost { get; set; }

        /// <summary>
        /// 46.8 Стоимость работ по разработке, созданию, сооружению и подготовке товаров к производству, выполняемых за пределами территории страны назначения, необходимых для производства товара 
        /// </summary>
        [JsonPropertyName("design_payment")]
        public decimal DesignPayment { get; set; }

        /// <summary>
        /// 46.9  Стоимость патентов, лицензий и других форм вознаграждений за право на использование объектов интеллектуальной собственности
        /// </summary>
        [JsonPropertyName("intellectual_property_payment")]
        public decimal IntellectualPropertyPayment { get; set; }

        /// <summary>
        /// 46.10 Сумма, равная стоимости любой части дохода от любых последующих перепродаж, передач или пользований товаров, распределяемая между продавцом и покупателем
        /// </summary>
        [JsonPropertyName("seller_income")]
        public decimal SellerIncome { get; set; }

        /// <summary>
        /// 46.11 Расходы на транспортировку до границы государства-члена ЕАЭС
        /// </summary>
        [JsonPropertyName("border_transport_charges")]
        public decimal BorderTransportCharges { get; set; }

        /// <summary>
        /// 46.11 Расходы на погрузку, разгрузку или перегрузку на товар до границы государства-члена ЕАЭС
        /// </summary>
        [JsonPropertyName("load_charges")]
        public decimal LoadCharges { get; set; }

        /// <summary>
        /// 46.11 Расходы на страхование ТПО
        /// </summary>
        [JsonPropertyName("insurance_charges")]
        public decimal InsuranceCharges { get; set; }

        /// <summary>
        /// 44 Сумма вычетов по зданию, сооружению
        /// </summary>
        [JsonPropertyName("building_amount")]
        public decimal BuildingAmount { get; set; }

        /// <summary>
        /// 44 Сумма транспортных расходов
        /// </summary>
        [JsonPropertyName("union_transport_charge")]
        public decimal UnionTransportCharge { get; set; }

        /// <summary>
        /// 44 Сумма налоговых платежей
        /// </summary>
        [JsonPropertyName("union_tax_payment")]
        public decimal UnionTaxPayment { get; set; }

        /// <summary>
        /// 44 Стоимость, не включаемая в таможенную стоимость при условии их раздельного указания и документального подтверждения
        /// </summary>
        [JsonPropertyName("cost_ex11")]
        public decimal CostEX11 { get; set; }
    }
}
