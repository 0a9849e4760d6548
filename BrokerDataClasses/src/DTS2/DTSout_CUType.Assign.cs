using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Курсы валют метода 6 на основе метода 1 (цена сделки и косвенные платежи), места доставки
    /// методов 2, 3, 6 и 5 (и метода 6 на основе метода 1) и дополнительные сведения ДТС-2.
    /// </summary>
    public partial class DTSout_CUType
    {
        /// <summary>Валюта цены сделки и её курс: по нему цена сделки товаров пересчитывается в национальную валюту.</summary>
        public string DealCurrencyCode61 { get; set; }

        public decimal DealCurrencyRate61 { get; set; }

        /// <summary>Валюта косвенных платежей и её курс.</summary>
        public string IndirectCurrencyCode61 { get; set; }

        public decimal IndirectCurrencyRate61 { get; set; }

        /// <summary>Места доставки до границы и прибытия в корректировках «минус» и «плюс» (методы 2, 3, 6).</summary>
        public string MinusBorderPlace236 { get; set; }

        public string MinusArrivalPlace236 { get; set; }

        public string PlusBorderPlace236 { get; set; }

        public string PlusArrivalPlace236 { get; set; }

        /// <summary>Места доставки до границы и прибытия (метод 5).</summary>
        public string BorderPlace56 { get; set; }

        public string ArrivalPlace56 { get; set; }

        /// <summary>
        /// Место доставки до границы (метод 6 на основе метода 1), общее для товаров.
        /// </summary>
        public string BorderPlace61 { get; set; }

        /// <summary>
        /// Место доставки до границы переносится в расчёт метода 1 каждого товара.
        /// </summary>
        public void ApplyBorderPlace61ToAllGoods()
        {
            foreach (GoodsCustomsCostType goods in DTSout_CUGoodsCustomsCost)
                goods.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderPlace = BorderPlace61;
        }

        /// <summary>Дополнительные сведения по товарам.</summary>
        public BindingList<AdditionalDataType> AdditionalData { get; set; } = new BindingList<AdditionalDataType>();

        /// <summary>
        /// Из декларации (source - GTD) ДТС-2 метода 1 (и метода 6 на его основе) берёт товары так же, как ДТС-1
        /// (DTS1.Assign): по товару на каждый товар ДТ с расчётом метода 1 из граф строки ДТС-1 (цена сделки -
        /// графа 11а, косвенные платежи - 11б, начисления 13а-19, вычеты 21-23), заявленной таможенной стоимостью
        /// её граф 25а и 25б (из ДТ - IsCustomsCostFromGTD) и графой 45 ДТ; курсы цены сделки и доллара, строки
        /// пересчёта валюты - по ненулевым начислениям и вычетам строк таблицы в иностранной валюте.
        /// Другой источник копируется как обычно.
        /// </summary>
        public override void Assign(object source)
        {
            GTD gtd = source as GTD;
            if (gtd == null)
            {
                base.Assign(source);
                return;
            }
            DT = gtd;
            DTS.DTS1 lines = new DTS.DTS1(gtd, 1, false, null, null);
            lines.Assign(gtd);
            DealCurrencyCode61 = lines.CurrencyContractCode;
            DealCurrencyRate61 = lines.CurrencyContractRate;
            USDRate = lines.USDRate;
            DTSout_CUGoodsCustomsCost.Clear();
            DTSCurrencyPayment.Clear();
            for (int i = 0; i < lines.Goodys.Count; i++)
            {
                GoodyCost line = lines.Goodys[i];
                GTDGoody goody = gtd.Goodys[i];
                GoodsCustomsCostType goods = new GoodsCustomsCostType(this)
                {
                    GTDGoodsNumber = goody.GoodyNum,
                    GoodsTNVEDCode = line.TNVED,
                    MethodNumberCode = CustomsCostMethodCode,
                    BaseMethodNumberCode = BaseMethodCode,
                    DT_G45 = goody.g45,
                    IsCustomsCostFromGTD = line.IsG25aFromGTD
                };
                DTSMethod1Type method = goods.DTS_CUCustomsCostCalculation.DTSMethod1;
                method.Method1CalculationBasis.DealCurrencyAmount = line.G11a_1;
                method.Method1CalculationBasis.DealNationalAmount = line.G11a_2;
                method.Method1CalculationBasis.IndirectNationalPayment = line.G11b;
                method.Method1CalculationBasis.BasisNationalAmount = line.G12;
                method.Method1AdditionalSum.AgentBonus = line.G13a;
                method.Method1AdditionalSum.PackageExpenses = line.G13b;
                method.Method1AdditionalSum.StoreCost = line.G14a;
                method.Method1AdditionalSum.ProductionToolkitCost = line.G14b;
                method.Method1AdditionalSum.WorkingStockCost = line.G14v;
                method.Method1AdditionalSum.DesignPayment = line.G14g;
                method.Method1AdditionalSum.IntellectualPropertyPayment = line.G15;
                method.Method1AdditionalSum.SellerIncome = line.G16;
                method.Method1AdditionalSum.BorderTransportCharges = line.G17;
                method.Method1AdditionalSum.BorderPlace = line.MestoPribitia;
                method.Method1AdditionalSum.LoadCharges = line.G18;
                method.Method1AdditionalSum.InsuranceCharges = line.G19;
                method.Method1AdditionalSum.TotalAdditionalSum = line.G20;
                method.Method1Deduction.BuildingAmount = line.G21;
                method.Method1Deduction.UnionTransportCharge = line.G22;
                method.Method1Deduction.UnionTaxPayment = line.G23;
                method.Method1Deduction.TotalDeductionAmount = line.G24;
                goods.NationalDeclaredCustomsCost = line.G25a;
                goods.DollarDeclaredCustomsCost = goods.IsCustomsCostFromGTD || USDRate == 0M ? line.G25b
                    : System.Math.Round(line.G25a / USDRate, 2, System.MidpointRounding.AwayFromZero);
                goods.IsLoaded = true;
                method.Method1CalculationBasis.IsLoaded = true;
                method.Method1AdditionalSum.IsLoaded = true;
                method.Method1Deduction.IsLoaded = true;
                DTSout_CUGoodsCustomsCost.Add(goods);
                AddCurrencyPayments(gtd, goody);
            }
        }

        /// <summary>
        /// Строки пересчёта валюты товара goody (итоговый - по его списочным товарам): по строке таблицы расходов
        /// в иностранной валюте с ненулевым значением товара - графа ДТС, валюта, курс и сумма в валюте.
        /// </summary>
        private void AddCurrencyPayments(GTD gtd, GTDGoody goody)
        {
            BrokerDataClasses.TableCosts table = gtd.TableCosts;
            var rows = new[]
            {
                new { Position = "13а", Total = table.TotalG13a, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG13a) },
                new { Position = "13б", Total = table.TotalG13b, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG13b) },
                new { Position = "14а", Total = table.TotalG14a, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG14a) },
                new { Position = "14б", Total = table.TotalG14b, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG14b) },
                new { Position = "14в", Total = table.TotalG14v, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG14v) },
                new { Position = "14г", Total = table.TotalG14g, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG14g) },
                new { Position = "15", Total = table.TotalG15, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG15) },
                new { Position = "16", Total = table.TotalG16, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG16) },
                new { Position = "17", Total = table.TotalG17, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG17) },
                new { Position = "18", Total = table.TotalG18, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG18) },
                new { Position = "19", Total = table.TotalG19, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG19) },
                new { Position = "21", Total = table.TotalG21, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG21) },
                new { Position = "22", Total = table.TotalG22, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG22) },
                new { Position = "23", Total = table.TotalG23, Value = (System.Func<GTDGoody, decimal>)(g => g.TableCostG23) },
            };
            foreach (var row in rows)
            {
                string code = row.Total.CurrencyCode;
                if (row.Total.AllocationAlgorithm != BrokerDataClasses.AllocationAlgorithm.Manually || string.IsNullOrEmpty(code) || code == CurrencyList.NationalCurrency)
                    continue;
                decimal amount = goody.IsTotalGoody ? gtd.ListGoodys.Where(g => g.TotalGoodyID == goody.ID).Sum(row.Value) : row.Value(goody);
                if (amount == 0M)
                    continue;
                DTSCurrencyPayment.Add(new DTSCurrencyPaymentType(this)
                {
                    GoodsNum = goody.GoodyNum,
                    PositionsNumber = row.Position,
                    CurrencyCode = code,
                    CurrencyRate = gtd.CurrencyList.GetRate(code),
                    CurrencyAmount = amount
                });
            }
        }
    }
}
