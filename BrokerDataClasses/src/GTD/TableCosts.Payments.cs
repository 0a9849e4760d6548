using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class TableCosts
    {
        private TotalValue[] fTotals;

        // Строки таблицы в порядке граф ДТС-1 13а-24.
        public TotalValue TotalG13a { get { return Total(ChargesAndDeductionsType.ExciseTax); } }

        public TotalValue TotalG13b { get { return Total(ChargesAndDeductionsType.Vat); } }

        public TotalValue TotalG14a { get { return Total(ChargesAndDeductionsType.StateDuty); } }

        public TotalValue TotalG14b { get { return Total(ChargesAndDeductionsType.CustomDuty); } }

        public TotalValue TotalG14v { get { return Total(ChargesAndDeductionsType.AntidumpingDuty); } }

        public TotalValue TotalG14g { get { return Total(ChargesAndDeductionsType.SpecialDuty); } }

        public TotalValue TotalG15 { get { return Total(ChargesAndDeductionsType.CustomsFee); } }

        public TotalValue TotalG16 { get { return Total(ChargesAndDeductionsType.SpecialCommission); } }

        public TotalValue TotalG17 { get { return Total(ChargesAndDeductionsType.OtherCharges); } }

        public TotalValue TotalG18 { get { return Total(ChargesAndDeductionsType.InterestRateFee); } }

        public TotalValue TotalG19 { get { return Total(ChargesAndDeductionsType.PenaltyPenalties); } }

        public TotalValue TotalG21 { get { return Total(ChargesAndDeductionsType.ValueConsumedServices); } }

        public TotalValue TotalG22 { get { return Total(ChargesAndDeductionsType.OtherDeductions); } }

        public TotalValue TotalG23 { get { return Total(ChargesAndDeductionsType.FinalPayment); } }

        public TotalValue TotalEx11 { get { return Total(ChargesAndDeductionsType.VatUndefined); } }

        /// <summary>
        /// Все строки начислений и вычетов (по умолчанию распределяются по весу брутто); новый список при каждом чтении.
        /// </summary>
        public List<TotalValue> TotalCostList
        {
            get { return Totals.ToList(); }
        }

        private TotalValue[] Totals
        {
            get
            {
                if (fTotals == null)
                {
                    fTotals = Enum.GetValues(typeof(ChargesAndDeductionsType)).Cast<ChargesAndDeductionsType>().Distinct()
                        .Select(t => new TotalValue { MainObject = this, ChargesAndDeductionsType = t, Name = Description(t), AllocationAlgorithm = AllocationAlgorithm.WeightBrutto })
                        .ToArray();
                }
                return fTotals;
            }
        }

        private TotalValue Total(ChargesAndDeductionsType type)
        {
            return Totals[(int)type];
        }

        private static string Description(ChargesAndDeductionsType type)
        {
            // У строки несколько имён (графы, начисления и вычеты); описание есть у основного.
            DescriptionAttribute attribute = typeof(ChargesAndDeductionsType).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(f => (ChargesAndDeductionsType)f.GetValue(null) == type)
                .Select(f => (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)))
                .FirstOrDefault(a => a != null);
            return attribute?.Description ?? type.ToString();
        }

        /// <summary>
        /// Строки таблицы по товарам: товары документа (ДТ или КТС) по порядку, за итоговым товаром -
        /// его списочные товары.
        /// </summary>
        public List<GTDGoody> GetTableCostGoodyList()
        {
            List<GTDGoody> rows = new List<GTDGoody>();
            GTD gtd = MainObject as GTD;
            BrokerDataClasses.KTS.KTS2 kts = MainObject as BrokerDataClasses.KTS.KTS2;
            if (gtd != null)
            {
                foreach (GTDGoody goody in gtd.Goodys)
                {
                    rows.Add(goody);
                    if (goody.IsTotalGoody)
                    {
                        rows.AddRange(gtd.ListGoodys.Where(g => g.TotalGoodyID.Equals(goody.ID)));
                    }
                }
            }
            else if (kts != null)
            {
                foreach (BrokerDataClasses.KTS.KTSGoody2 goody in kts.Goodys)
                {
                    rows.Add(goody);
                    if (goody.IsTotalGoody)
                    {
                        rows.AddRange(kts.ListGoodys.Where(g => g.TotalGoodyID.Equals(goody.ID)));
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Товары, по которым распределяются суммы: строки таблицы без итоговых товаров списков.
        /// </summary>
        private List<GTDGoody> AllocationGoods()
        {
            return GetTableCostGoodyList().Where(g => !g.IsTotalGoody).ToList();
        }

        /// <summary>
        /// Итог строки, распределяемой вручную, - сумма её значений по товарам (как итог столбца таблицы по товарам).
        /// </summary>
        public void CalcSumOnTable(ChargesAndDeductionsType type)
        {
            Total(type).Value = AllocationGoods().Sum(g => GetGoodyValue(g, type));
        }

        /// <summary>
        /// Строка снова распределяется по весу брутто, её значения по товарам обнуляются.
        /// </summary>
        public void SetDefaultValue(ChargesAndDeductionsType type)
        {
            Total(type).AllocationAlgorithm = AllocationAlgorithm.WeightBrutto;
            foreach (GTDGoody goody in AllocationGoods())
            {
                SetGoodyValue(goody, type, 0M);
            }
            Total(type).Value = 0M;
        }

        /// <summary>
        /// Распределяет суммы строк по товарам выбранным для строки способом (CalcArray с остатками): доля товара -
        /// сумма строки в национальной валюте, умноженная на отношение его базы (вес брутто, стоимость) к сумме
        /// баз, округлённая до копеек; остаток округления отдаётся одному товару со своей долей, так что сумма
        /// долей равна сумме строки. Строки, распределяемые вручную, не меняются, их итог - сумма по товарам.
        /// При расчёте графы 45 из графы 42 (cm42to45, ExcludeMargins) считается и графа 45 (CalcG45), кроме КТС
        /// (у КТС в этом режиме из таможенной стоимости считается графа 23, UpdateG23).
        /// </summary>
        public void RecalcGoodys()
        {
            List<GTDGoody> goods = AllocationGoods();
            if (goods.Count == 0)
            {
                return;
            }
            foreach (TotalValue total in Totals)
            {
                if (total.AllocationAlgorithm == AllocationAlgorithm.Manually)
                {
                    CalcSumOnTable(total.ChargesAndDeductionsType);
                    continue;
                }
                decimal[] shares = NationalShares(total, goods, true);
                for (int i = 0; i < goods.Count; i++)
                {
                    SetGoodyValue(goods[i], total.ChargesAndDeductionsType, shares[i]);
                }
            }
            if (!IsKTS && (CalcCostMode == CalcCostMode.cm42to45 || CalcCostMode == CalcCostMode.ExcludeMargins))
            {
                CalcG45(goods);
            }
        }

        /// <summary>
        /// Графа 45 товаров из графы 42: фактурная стоимость в национальной валюте плюс начисления минус вычеты
        /// таблицы. В режиме итогового округления графы 45 (RoundUtils.G45FinalRoundMode) доли строк не
        /// округляются и графа 45 каждого товара округляется один раз (половина - от нуля), остаток никому не
        /// переносится; иначе графа 45 - округлённая фактурная стоимость и округлённые доли строк с остатками.
        /// Графа 45 итогового товара - сумма его списочных товаров; итог таблицы (графа 12) - сумма граф 45.
        /// </summary>
        private void CalcG45(List<GTDGoody> goods)
        {
            string invoiceCode = TotalInvoiceValue.Currency.Code;
            bool finalRounding = AppData.Properties.RoundProperty.TableCostRoundMode == RoundUtils.G45FinalRoundMode;
            decimal[,] rounded = finalRounding ? null : CalcArray(true);
            DateTime? date = (MainObject as GTD)?.gA.Date;
            for (int i = 0; i < goods.Count; i++)
            {
                decimal invoice = ExactNational(invoiceCode, goods[i].g42.Count);
                decimal value;
                if (finalRounding)
                {
                    value = invoice;
                    foreach (ChargesAndDeductionsType type in ArrayColumns)
                    {
                        decimal sign = type >= ChargesAndDeductionsType.ValueConsumedServices ? -1M : 1M;
                        value += sign * ExactShare(Total(type), goods, i);
                    }
                    value = RoundUtils.Round2(value, 2, date);
                }
                else
                {
                    value = RoundUtils.Round2(invoice, 2, date);
                    for (int column = 0; column < ArrayColumns.Length; column++)
                    {
                        value += rounded[i, column];
                    }
                }
                goods[i].g45 = value;
            }
            List<GTDGoody> rows = GetTableCostGoodyList();
            foreach (GTDGoody total in rows.Where(g => g.IsTotalGoody))
            {
                total.g45 = rows.Where(g => !g.IsTotalGoody && g.TotalGoodyID.Equals(total.ID)).Sum(g => g.g45);
            }
            TotalCustomsValue = SumCustomsValue;
            GTD gtd = MainObject as GTD;
            if (gtd != null)
            {
                gtd.g12 = TotalCustomsValue;
            }
        }

        /// <summary>
        /// Неокруглённая доля товара goods[index] в строке total в национальной валюте.
        /// </summary>
        private decimal ExactShare(TotalValue total, List<GTDGoody> goods, int index)
        {
            if (total.AllocationAlgorithm == AllocationAlgorithm.Manually)
            {
                return ExactNational(total.CurrencyCode, GetGoodyValue(goods[index], total.ChargesAndDeductionsType));
            }
            decimal baseSum = goods.Sum(g => AllocationBase(g, total.AllocationAlgorithm));
            return baseSum == 0M ? 0M : ExactNational(total.CurrencyCode, total.Value) * AllocationBase(goods[index], total.AllocationAlgorithm) / baseSum;
        }

        /// <summary>
        /// База распределения товара: вес брутто (гр. 35) или стоимость - фактурная (гр. 42), а при
        /// расчёте от таможенной стоимости (cm45to42) - таможенная (гр. 45); по единице измерения -
        /// количество товара (графа 31, подраздел 1).
        /// </summary>
        private decimal AllocationBase(GTDGoody goody, AllocationAlgorithm algorithm)
        {
            if (algorithm == AllocationAlgorithm.ЕдиницаИзмерения)
            {
                return goody.g31.Count1.QuantityGoods;
            }
            if (algorithm == AllocationAlgorithm.CostPrice)
            {
                return CalcCostMode == CalcCostMode.cm45to42 ? goody.g45 : goody.g42.Count;
            }
            return goody.g35;
        }

        /// <summary>
        /// Товар, которому отдаётся остаток округления: во второй резолюции - первый товар с
        /// наибольшей гр. 42 (cm42to45) или гр. 45 (cm45to42); иначе - последний товар с наибольшим весом брутто.
        /// </summary>
        private int ResidualRecipient(List<GTDGoody> goods)
        {
            int recipient = 0;
            for (int i = 1; i < goods.Count; i++)
            {
                if (IsBetterRecipient(goods[i], goods[recipient]))
                {
                    recipient = i;
                }
            }
            return recipient;
        }

        /// <summary>
        /// Товар, которому отдаётся остаток округления rest строки с долями shares: по правилу ResidualRecipient
        /// среди товаров со своей ненулевой долей, которая с остатком не уходит в минус (таких нет - по общему правилу).
        /// </summary>
        private int ResidualRecipient(List<GTDGoody> goods, decimal[] shares, decimal rest)
        {
            int recipient = -1;
            for (int i = 0; i < goods.Count; i++)
            {
                if (shares[i] == 0M || shares[i] + rest < 0M)
                {
                    continue;
                }
                if (recipient < 0 || IsBetterRecipient(goods[i], goods[recipient]))
                {
                    recipient = i;
                }
            }
            return recipient < 0 ? ResidualRecipient(goods) : recipient;
        }

        /// <summary>
        /// Правило ResidualRecipient: товар goody вместо товара current.
        /// </summary>
        private bool IsBetterRecipient(GTDGoody goody, GTDGoody current)
        {
            GTD gtd = MainObject as GTD;
            if (gtd != null && gtd.Resolution == 2 && CalcCostMode == CalcCostMode.cm42to45)
            {
                return goody.g42.Count > current.g42.Count;
            }
            if (gtd != null && gtd.Resolution == 2 && CalcCostMode == CalcCostMode.cm45to42)
            {
                return goody.g45 > current.g45;
            }
            return goody.g35 >= current.g35;
        }

        /// <summary>
        /// Доли суммы по базам, округлённые до копеек (половина - от нуля); остаток округления - товару
        /// recipient. При нулевой сумме баз вся сумма достаётся ему.
        /// </summary>
        public static decimal[] Allocate(decimal total, IList<decimal> bases, int recipient)
        {
            decimal[] shares = new decimal[bases.Count];
            decimal baseSum = bases.Sum();
            if (baseSum != 0M)
            {
                for (int i = 0; i < bases.Count; i++)
                {
                    shares[i] = Utils.Round(total * bases[i] / baseSum, 2);
                }
            }
            if (shares.Length > 0)
            {
                shares[recipient] += total - shares.Sum();
            }
            return shares;
        }

        private static decimal GetGoodyValue(GTDGoody goody, ChargesAndDeductionsType type)
        {
            switch (type)
            {
                case ChargesAndDeductionsType.ExciseTax: return goody.TableCostG13a;
                case ChargesAndDeductionsType.Vat: return goody.TableCostG13b;
                case ChargesAndDeductionsType.StateDuty: return goody.TableCostG14a;
                case ChargesAndDeductionsType.CustomDuty: return goody.TableCostG14b;
                case ChargesAndDeductionsType.AntidumpingDuty: return goody.TableCostG14v;
                case ChargesAndDeductionsType.SpecialDuty: return goody.TableCostG14g;
                case ChargesAndDeductionsType.CustomsFee: return goody.TableCostG15;
                case ChargesAndDeductionsType.SpecialCommission: return goody.TableCostG16;
                case ChargesAndDeductionsType.OtherCharges: return goody.TableCostG17;
                case ChargesAndDeductionsType.InterestRateFee: return goody.TableCostG18;
                case ChargesAndDeductionsType.PenaltyPenalties: return goody.TableCostG19;
                case ChargesAndDeductionsType.ValueConsumedServices: return goody.TableCostG21;
                case ChargesAndDeductionsType.OtherDeductions: return goody.TableCostG22;
                case ChargesAndDeductionsType.FinalPayment: return goody.TableCostG23;
                default: return goody.TableCostEX11;
            }
        }

        private static void SetGoodyValue(GTDGoody goody, ChargesAndDeductionsType type, decimal value)
        {
            switch (type)
            {
                case ChargesAndDeductionsType.ExciseTax: goody.TableCostG13a = value; break;
                case ChargesAndDeductionsType.Vat: goody.TableCostG13b = value; break;
                case ChargesAndDeductionsType.StateDuty: goody.TableCostG14a = value; break;
                case ChargesAndDeductionsType.CustomDuty: goody.TableCostG14b = value; break;
                case ChargesAndDeductionsType.AntidumpingDuty: goody.TableCostG14v = value; break;
                case ChargesAndDeductionsType.SpecialDuty: goody.TableCostG14g = value; break;
                case ChargesAndDeductionsType.CustomsFee: goody.TableCostG15 = value; break;
                case ChargesAndDeductionsType.SpecialCommission: goody.TableCostG16 = value; break;
                case ChargesAndDeductionsType.OtherCharges: goody.TableCostG17 = value; break;
                case ChargesAndDeductionsType.InterestRateFee: goody.TableCostG18 = value; break;
                case ChargesAndDeductionsType.PenaltyPenalties: goody.TableCostG19 = value; break;
                case ChargesAndDeductionsType.ValueConsumedServices: goody.TableCostG21 = value; break;
                case ChargesAndDeductionsType.OtherDeductions: goody.TableCostG22 = value; break;
                case ChargesAndDeductionsType.FinalPayment: goody.TableCostG23 = value; break;
                default: goody.TableCostEX11 = value; break;
            }
        }
    }
}
