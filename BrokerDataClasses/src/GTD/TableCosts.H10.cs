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
        /// Распределение строк таблицы по товарам без записи в товары (как RecalcGoodys): строка массива - товар,
        /// столбец - графа (порядок ArrayColumns), вычеты (21-23, 11) со знаком минус. withResiduals - остаток
        /// округления отдаётся товару-получателю; без него - только округлённые доли. Строки, распределяемые
        /// вручную, берутся из товаров.
        /// </summary>
        public decimal[,] CalcArray(bool withResiduals)
        {
            List<GTDGoody> goods = AllocationGoods();
            decimal[,] result = new decimal[goods.Count, ArrayColumns.Length];
            if (goods.Count == 0)
            {
                return result;
            }
            int recipient = ResidualRecipient(goods);
            for (int column = 0; column < ArrayColumns.Length; column++)
            {
                ChargesAndDeductionsType type = ArrayColumns[column];
                TotalValue total = Total(type);
                decimal sign = type >= ChargesAndDeductionsType.ValueConsumedServices ? -1M : 1M;
                decimal[] shares;
                if (total.AllocationAlgorithm == AllocationAlgorithm.Manually)
                {
                    shares = goods.Select(g => GetGoodyValue(g, type)).ToArray();
                }
                else
                {
                    List<decimal> bases = goods.Select(g => AllocationBase(g, total.AllocationAlgorithm)).ToList();
                    shares = withResiduals ? Allocate(total.Value, bases, recipient) : RoundedShares(total.Value, bases);
                }
                for (int row = 0; row < goods.Count; row++)
                {
                    result[row, column] = sign * shares[row];
                }
            }
            return result;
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
