/*
 * Builds the cost table of a DTS-2 form. The constructor picks the rows for the form's valuation
 * method, creates a separate GoodsCustomsCostType to hold column totals, and seeds each total with
 * that column's sum over the declared goods. The user then edits those totals and each row's
 * allocation choice. Allocate spreads every row that is neither a total nor set to Table back over
 * the goods, by gross weight or by column 45 value. Each row reaches its field by a dotted
 * property path read through reflection in TableCostsItem, so the paths here must match the data
 * classes exactly.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Таблица расходов ДТС-2: суммы граф метода (Goods) на все товары и их распределение по товарам
    /// ДТС (Allocate) выбранным для строки способом.
    /// </summary>
    public class TableCosts : SaveObject
    {
        public TableCosts(DTSout_CUType dts)
        {
            Dts = dts;
            MainObject = dts;
            // Rows keep the form's column order. Total rows stay in the list so the table shows
            // them; Allocate skips them through IsTotal.
            foreach (TableCostsItem item in Rows(MethodKey(dts)))
            {
                List.Add(item);
            }
            // Goods must exist before the loop below, because each row writes its column sum into
            // it.
            Goods = new GoodsCustomsCostType(dts);
            foreach (TableCostsItem item in List)
            {
                // Each total starts as the column's current sum, for example 150.50 for goods
                // holding 100.00 and 50.50. With no goods the sum is 0.
                item.SetValue(Goods, dts.DTSout_CUGoodsCustomsCost.Sum(g => item.GetValue(g)));
            }
        }

        public DTSout_CUType Dts { get; }

        /// <summary>
        /// Суммы граф на все товары (вводятся в окне).
        /// </summary>
        public GoodsCustomsCostType Goods { get; }

        /// <summary>
        /// Строки метода по порядку граф формы (итоговые графы - тоже строки).
        /// </summary>
        public BindingList<TableCostsItem> List { get; } = new BindingList<TableCostsItem>();

        /// <summary>
        /// Метод определения таможенной стоимости: "4", "5", "2"/"3", для метода 6 - "6" и базовый метод ("61", "62"...).
        /// </summary>
        public static string MethodKey(DTSout_CUType dts)
        {
            // Method 6 rows depend on its base method, so the key is "6" followed by
            // BaseMethodCode; base 2 gives "62". With a null base the key is just "6", which Rows
            // maps to the method 1 layout. Any other code passes through unchanged.
            return dts.CustomsCostMethodCode == "6" ? "6" + dts.BaseMethodCode : dts.CustomsCostMethodCode;
        }

        /// <summary>
        /// Распределяет суммы граф по товарам ДТС: доля товара - сумма, умноженная на отношение его
        /// базы (вес брутто товара ДТ или его таможенная стоимость гр. 45) к сумме баз, округлённая
        /// до копеек. С addCents остаток округления отдаётся первому товару с наибольшей гр. 45, так
        /// что сумма долей равна сумме графы. Строки по таблице (Table) и итоговые не распределяются.
        /// </summary>
        public void Allocate(bool addCents)
        {
            List<GoodsCustomsCostType> goods = Dts.DTSout_CUGoodsCustomsCost.ToList();
            // With no goods there is nothing to allocate, and the recipient search below would
            // index an empty list.
            if (goods.Count == 0)
            {
                return;
            }
            // The recipient of the rounding remainder is the first good with the largest DT_G45.
            // The strict comparison keeps the earliest on ties, so values 10, 30, 30 pick index 1.
            int recipient = 0;
            for (int i = 1; i < goods.Count; i++)
            {
                if (goods[i].DT_G45 > goods[recipient].DT_G45)
                {
                    recipient = i;
                }
            }
            foreach (TableCostsItem item in List.Where(i => !i.IsTotal && i.AllocationAlgorithm != AllocationAlgorithm.Table))
            {
                // Bases follow each row's choice. Cost uses column 45; any other allocated
                // algorithm uses gross weight from the DT, which is 0 when the DT or the matching
                // item is missing.
                List<decimal> bases = goods.Select(g => item.AllocationAlgorithm == AllocationAlgorithm.Cost ? g.DT_G45 : Weight(g)).ToList();
                decimal total = item.GetValue(Goods);
                decimal baseSum = bases.Sum();
                // With addCents, the static Allocate in BrokerDataClasses.TableCosts gets the
                // total, the bases and the recipient. Otherwise each share is rounded on its own
                // and the shares can miss the total: 100.00 over three equal bases gives 33.33
                // each, 99.99 in all. A zero base sum gives all zeros.
                decimal[] shares = addCents ? BrokerDataClasses.TableCosts.Allocate(total, bases, recipient)
                    : bases.Select(b => baseSum == 0M ? 0M : Utils.Round(total * b / baseSum, 2)).ToArray();
                // Shares line up with goods by index. Each write replaces the good's previous
                // value in that column.
                for (int i = 0; i < goods.Count; i++)
                {
                    item.SetValue(goods[i], shares[i]);
                }
            }
        }

        /// <summary>
        /// Вес брутто товара ДТ, к которому относится товар ДТС.
        /// </summary>
        private decimal Weight(GoodsCustomsCostType goods)
        {
            // The DTS good's GTDGoodsNumber is matched against the DT item's GoodyNum, and the
            // first match wins. With no DT or no match the method returns 0.
            GTDGoody goody = Dts.DT?.Goodys.FirstOrDefault(g => g.GoodyNum == goods.GTDGoodsNumber);
            return goody?.g35 ?? 0M;
        }

        /// <summary>
        /// Keys 4 and 64 share one layout, as do 5 and 65, and 2, 3, 62 and 63. Any other key,
        /// including "1", "61" and a bare "6", gets the method 1 layout.
        /// </summary>
        private static IEnumerable<TableCostsItem> Rows(string method)
        {
            switch (method)
            {
                case "4":
                case "64":
                    return new[]
                    {
                        Row("11", "DTSMethod46.Method46Basis.IdenticalDealNationalPrice"),
                        Row("12", "DTSMethod46.Method46Deduction.AgentCharge"),
                        Row("13", "DTSMethod46.Method46Deduction.UnionTransportCharge"),
                        Row("14", "DTSMethod46.Method46Deduction.UnionTaxPayment"),
                        Row("15", "DTSMethod46.Method46Deduction.ProcessingAddedCost"),
                        Total("16", "DTSMethod46.Method46Deduction.TotalDeductionAmount"),
                        Row("17", "DTSMethod46.DeclaratedGoodsQuantity.QuantityGoods"),
                    };
                case "5":
                case "65":
                    // Names and column labels are paired by position, so both arrays must keep the
                    // same length and order. The first name gets "11", the fourth "12" and the
                    // last "16".
                    return new[] { "ProductionStoreExpense", "PackageExpenses", "DesignPaymentProduction", "GoodsCost", "StoreCost", "ProductionToolkitCost",
                        "ConsumablesCost", "DesignPayment", "CommerceExpense", "BorderTransportCharges", "LoadCharges", "InsuranceCharges" }
                        .Select((name, i) => Row(new[] { "11", "11а", "11б", "12", "12а", "12б", "12в", "12г", "13", "14", "15", "16" }[i], "DTSMethod56.Method56Basis." + name));
                case "2":
                case "3":
                case "62":
                case "63":
                    // Columns 13, 15 and 16 are totals and are never allocated. The quantities in
                    // 17а and 17б are ordinary rows, so they are allocated unless set to Table.
                    return new[]
                    {
                        Row("11", "DTSMethod236.Method2Basis.IdenticalDealNationalAmount"),
                        Row("12а", "DTSMethod236.Method2DealCorrect.MinusQuantityCorrect"),
                        Row("12б", "DTSMethod236.Method2DealCorrect.MinusCommerceCorrect"),
                        Row("12в", "DTSMethod236.Method2DealCorrect.MinusBorderTransportCharges"),
                        Row("12г", "DTSMethod236.Method2DealCorrect.MinusLoadCharges"),
                        Row("12д", "DTSMethod236.Method2DealCorrect.MinusInsuranceCharges"),
                        Total("13", "DTSMethod236.Method2DealCorrect.MinusTotalSum"),
                        Row("14а", "DTSMethod236.Method2DealCorrect.PlusQuantityCorrect"),
                        Row("14б", "DTSMethod236.Method2DealCorrect.PlusCommerceCorrect"),
                        Row("14в", "DTSMethod236.Method2DealCorrect.PlusBorderTransportCharges"),
                        Row("14г", "DTSMethod236.Method2DealCorrect.PlusLoadCharges"),
                        Row("14д", "DTSMethod236.Method2DealCorrect.PlusInsuranceCharges"),
                        Total("15", "DTSMethod236.Method2DealCorrect.PlusTotalSum"),
                        Total("16", "DTSMethod236.Method2DealCorrect.TotalDealCorrect"),
                        Row("17а", "DTSMethod236.IdenticalGoodsQuantity.QuantityGoods"),
                        Row("17б", "DTSMethod236.DeclaratedGoodsQuantity.QuantityGoods"),
                    };
                // Method 1 rows carry no column label. The order is four basis fields, eleven
                // additional charges and their total, then three deductions and their total: 20
                // rows in all.
                default:
                    // Метод 1 (и метод 6 на его основе): основа расчёта, дополнительные начисления, вычеты.
                    return new[] { "DealCurrencyAmount", "DealNationalAmount", "IndirectNationalPayment", "BasisNationalAmount" }
                        .Select(name => Row("", "DTSMethod1.Method1CalculationBasis." + name))
                        .Concat(new[] { "AgentBonus", "PackageExpenses", "StoreCost", "ProductionToolkitCost", "WorkingStockCost", "DesignPayment",
                            "IntellectualPropertyPayment", "SellerIncome", "BorderTransportCharges", "LoadCharges", "InsuranceCharges" }
                            .Select(name => Row("", "DTSMethod1.Method1AdditionalSum." + name)))
                        .Concat(new[] { Total("", "DTSMethod1.Method1AdditionalSum.TotalAdditionalSum") })
                        .Concat(new[] { "BuildingAmount", "UnionTransportCharge", "UnionTaxPayment" }
                            .Select(name => Row("", "DTSMethod1.Method1Deduction." + name)))
                        .Concat(new[] { Total("", "DTSMethod1.Method1Deduction.TotalDeductionAmount") });
            }
        }

        /// <summary>
        /// Row and Total differ only in IsTotal, which decides whether Allocate touches the row.
        /// </summary>
        private static TableCostsItem Row(string graph, string path)
        {
            return new TableCostsItem(graph, path, false);
        }

        private static TableCostsItem Total(string graph, string path)
        {
            return new TableCostsItem(graph, path, true);
        }
    }
}
