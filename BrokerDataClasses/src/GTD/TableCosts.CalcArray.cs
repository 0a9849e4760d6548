using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class TableCosts
    {
        /// <summary>
        /// Столбцы массива CalcArray: графы 13а, 13б, 14а, 14б, 14г, 14в, 15-19 (начисления), 21-23 и 11 (вычеты).
        /// </summary>
        private static readonly ChargesAndDeductionsType[] ArrayColumns =
        {
            ChargesAndDeductionsType.ExciseTax, ChargesAndDeductionsType.Vat, ChargesAndDeductionsType.StateDuty,
            ChargesAndDeductionsType.CustomDuty, ChargesAndDeductionsType.SpecialDuty, ChargesAndDeductionsType.AntidumpingDuty,
            ChargesAndDeductionsType.CustomsFee, ChargesAndDeductionsType.SpecialCommission, ChargesAndDeductionsType.OtherCharges,
            ChargesAndDeductionsType.InterestRateFee, ChargesAndDeductionsType.PenaltyPenalties,
            ChargesAndDeductionsType.ValueConsumedServices, ChargesAndDeductionsType.OtherDeductions,
            ChargesAndDeductionsType.FinalPayment, ChargesAndDeductionsType.VatUndefined
        };

        /// <summary>
        /// Распределение строк таблицы по товарам в национальной валюте без записи в товары (как RecalcGoodys):
        /// строка массива - товар, столбец - графа (порядок ArrayColumns), вычеты (21-23, 11) со знаком минус.
        /// Сумма строки в своей валюте пересчитывается в национальную (с округлением таблицы расходов) и делится
        /// по базам с округлением до копеек; у строки, распределяемой вручную, - значения товаров, каждое
        /// пересчитанное отдельно. withResiduals - остаток округления до суммы строки в национальной валюте
        /// отдаётся одному товару со своей ненулевой долей (ResidualRecipient); без него - только округлённые доли.
        /// </summary>
        public decimal[,] CalcArray(bool withResiduals)
        {
            List<GTDGoody> goods = AllocationGoods();
            decimal[,] result = new decimal[goods.Count, ArrayColumns.Length];
            if (goods.Count == 0)
            {
                return result;
            }
            for (int column = 0; column < ArrayColumns.Length; column++)
            {
                ChargesAndDeductionsType type = ArrayColumns[column];
                decimal sign = type >= ChargesAndDeductionsType.ValueConsumedServices ? -1M : 1M;
                decimal[] shares = NationalShares(Total(type), goods, withResiduals);
                for (int row = 0; row < goods.Count; row++)
                {
                    result[row, column] = sign * shares[row];
                }
            }
            return result;
        }

        /// <summary>
        /// Доли строки total по товарам goods в национальной валюте (см. CalcArray).
        /// </summary>
        private decimal[] NationalShares(TotalValue total, List<GTDGoody> goods, bool withResiduals)
        {
            decimal[] shares;
            decimal amount;
            if (total.AllocationAlgorithm == AllocationAlgorithm.Manually)
            {
                shares = goods.Select(g => National(total.CurrencyCode, GetGoodyValue(g, total.ChargesAndDeductionsType))).ToArray();
                amount = National(total.CurrencyCode, goods.Sum(g => GetGoodyValue(g, total.ChargesAndDeductionsType)));
            }
            else
            {
                amount = National(total.CurrencyCode, total.Value);
                shares = RoundedShares(amount, goods.Select(g => AllocationBase(g, total.AllocationAlgorithm)).ToList());
            }
            decimal rest = amount - shares.Sum();
            if (withResiduals && rest != 0M)
            {
                shares[ResidualRecipient(goods, shares, rest)] += rest;
            }
            return shares;
        }

        /// <summary>
        /// Значения строк, распределяемых вручную, по товарам в национальной валюте с остатком округления (как
        /// CalcArray(true)): строка - товар - значение.
        /// </summary>
        internal Dictionary<ChargesAndDeductionsType, Dictionary<GTDGoody, decimal>> NationalManualRows()
        {
            List<GTDGoody> goods = AllocationGoods();
            var result = new Dictionary<ChargesAndDeductionsType, Dictionary<GTDGoody, decimal>>();
            foreach (TotalValue total in Totals.Where(t => t.AllocationAlgorithm == AllocationAlgorithm.Manually))
            {
                decimal[] shares = NationalShares(total, goods, true);
                var values = new Dictionary<GTDGoody, decimal>();
                for (int i = 0; i < goods.Count; i++)
                {
                    values[goods[i]] = shares[i];
                }
                result[total.ChargesAndDeductionsType] = values;
            }
            return result;
        }

        /// <summary>
        /// Сумма value в валюте code в национальной валюте по курсам документа, округлённая по настройкам таблицы
        /// (RoundUtils.Round2 на дату документа); без валюты или в национальной валюте - как есть.
        /// </summary>
        private decimal National(string code, decimal value)
        {
            if (string.IsNullOrEmpty(code) || code == CurrencyList.NationalCurrency)
            {
                return value;
            }
            return RoundUtils.Round2(ExactNational(code, value), 2, (MainObject as GTD)?.gA.Date);
        }

        /// <summary>
        /// Сумма value в валюте code в национальной валюте по курсам документа, без округления; без валюты или в
        /// национальной валюте - как есть.
        /// </summary>
        private decimal ExactNational(string code, decimal value)
        {
            return string.IsNullOrEmpty(code) || code == CurrencyList.NationalCurrency
                ? value : CurrencyList.Convert(code, CurrencyList.NationalCurrency, value);
        }

        /// <summary>
        /// Доли суммы по базам, округлённые до копеек, без остатка округления (при нулевой сумме баз - нули).
        /// </summary>
        private static decimal[] RoundedShares(decimal total, IList<decimal> bases)
        {
            decimal baseSum = bases.Sum();
            return bases.Select(b => baseSum == 0M ? 0M : Sector.Core.Utils.Round(total * b / baseSum, 2)).ToArray();
        }
    }
}
