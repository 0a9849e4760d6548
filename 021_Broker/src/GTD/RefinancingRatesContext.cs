/*
 * Loads refinancing rates from the RefinancingRates table once into a static list, and works out
 * interest or a penalty on a debt over a date range. Load builds one RefinancingRate per start
 * date, each holding MonthRate tiers, and closes each entry on the day before the next one starts.
 * Calc first calls GroupRates to merge adjacent entries whose single tiers are equal. It then
 * picks the spans that cover the period, clips them to the requested dates and prices each span by
 * its day count. Load must run before Calc: until then the list is empty, and Calc returns success
 * with no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Sector.Core;
using BrokerDataClasses;
using System.Windows.Controls;
using Broker;
using System.Data.SqlClient;

namespace Broker.GTD
{
    public static class RefinancingRatesContext
    {
        /// <summary>
        /// Opens and disposes its own connection around the shared overload. The isLoaded flag
        /// turns every call after the first successful one into a no-op, so rates are read once per
        /// process and later changes to the table are not picked up.
        /// </summary>
        public static void Load(string connectionString)
        {
            if (isLoaded)
                return;

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                Load(connection);
            }

            isLoaded = true;
        }

        /// <summary>
        /// Expects an already open connection and leaves it open. Rows come sorted by StartDate
        /// and, within one date, by CountMonths descending. The first order makes the StopDate
        /// chaining below correct, and the second is the order RefinancingRate.GetRate relies on
        /// when it scans tiers.
        /// </summary>
        public static void Load(SqlConnection connection)
        {
            if (isLoaded)
                return;

            using (SqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = "select * from [dbo].[RefinancingRates] order by [StartDate], [CountMonths] desc";

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    RefinancingRate old = null;
                    while (reader.Read())
                    {
                        DateTime startDate = (DateTime)reader["StartDate"];

                        // A NULL Number becomes an empty string.
                        string number = "";
                        var tmp = reader["Number"];
                        if (tmp != null && tmp != DBNull.Value)
                            number = (string)tmp;

                        // Trailing zeros are stripped from the stored scale, so 7.750 becomes 7.75
                        // and later formatting shows 7.75.
                        decimal rate = Normalize((decimal)reader["Rate"]);

                        // A NULL Coef is read as 0, which makes any penalty sum for that tier
                        // zero.
                        decimal coef = (tmp = reader["Coef"]) == DBNull.Value ? 0.0M : (decimal)tmp;
                        coef = Normalize(coef);

                        int countMonths = (int)reader["CountMonths"];

                        // A row whose start date matches an entry already in the list becomes
                        // another tier of that entry; otherwise a new entry is appended.
                        var item = list.FirstOrDefault(a => a.StartDate == startDate && a.Number == a.Number);
                        if (item == null)
                        {
                            item = new RefinancingRate();
                            item.StartDate = startDate;
                            item.Number = number;
                            item.Rates.Add(new MonthRate() { CountMonths = countMonths, Rate = rate, Coef = coef });

                            list.Add(item);

                            // Closes the previous entry on the day before this one starts, so a
                            // start on the 14th gives the previous entry a stop on the 13th. The
                            // newest entry keeps a null StopDate and is treated as open-ended.
                            if (old != null)
                                old.StopDate = item.StartDate.AddDays(-1);

                            old = item;
                        }
                        else
                        {
                            item.Rates.Add(new MonthRate() { CountMonths = countMonths, Rate = rate, Coef = coef });
                        }
                    }
                }
            }

            isLoaded = true;
        }

        /// <summary>
        /// Builds a new list in which runs of consecutive single-tier entries with the same rate
        /// collapse into one span. With isPeni, the Coef must match as well. Each span runs from
        /// the first entry's StartDate to the last entry's StopDate, and multi-tier entries pass
        /// through unchanged. Merged spans are new objects, so this method leaves the static
        /// entries' dates alone. Example: 8% for one month, 8% for two more months, then 7.5%
        /// open-ended gives two spans, the first covering three months.
        /// </summary>
        private static List<RefinancingRate> GroupRates(bool isPeni)
        {
            RefinancingRate old = null;
            List<RefinancingRate> newList = new List<RefinancingRate>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Rates.Count > 1)
                {
                    newList.Add(list[i]);
                    // Resetting old stops a single-tier entry that follows a multi-tier one from
                    // merging across it.
                    old = null;
                    continue;
                }

                if (old != null && list[i].Rates[0].Rate == old.Rates[0].Rate
                    && (!isPeni || (old != null && list[i].Rates[0].Coef == old.Rates[0].Coef)))
                {
                    // Extends the current span; if the merged entry is open-ended, the span
                    // becomes open-ended too.
                    old.StopDate = list[i].StopDate;
                }
                else
                {
                    old = new RefinancingRate() { StartDate = list[i].StartDate, StopDate = list[i].StopDate, Number = list[i].Number };
                    old.Rates.AddRange(list[i].Rates);
                    newList.Add(old);
                }
            }

            return newList;
        }

        // Расчет процентов за неисполнение денежного обязательства (ст. 395 ГК РФ)
        public static RefinancingRateResult Calc(DateTime startDate, DateTime stopDate, decimal sum, bool isPeni)
        {
            RefinancingRateResult result = new RefinancingRateResult();
            result.Value = sum;

            // Periods that start before this date get an error result with no items.
            DateTime minDate = new DateTime(2011, 1, 1);

            if (startDate < minDate)
            {
                result.IsSuccess = false;
                result.Error = string.Format("Укажите дату начала периода не ранее {0}", minDate.ToString("dd.MM.yyyy"));

                return result;
            }

            // Grouping is redone on every call because it depends on isPeni: penalties also need
            // equal coefficients before spans merge.
            var newList = GroupRates(isPeni);

            // first and last are the spans that contain startDate and stopDate. If either date
            // falls outside every span, for instance before the earliest StartDate, no items are
            // produced but the result still reports success.
            var first = newList.FirstOrDefault(a => a.StartDate <= startDate && (!a.StopDate.HasValue || a.StopDate.Value >= startDate));
            var last = newList.FirstOrDefault(a => a.StartDate <= stopDate && (!a.StopDate.HasValue || a.StopDate.Value >= stopDate));


            List<RefinancingRate> rates = new List<RefinancingRate>();
            if (first != null && last != null)
            {
                if (first == last)
                {
                    rates.Add(first);
                }
                else
                {
                    // Walks the grouped list in date order and collects first, every span after
                    // it, and last.
                    bool firstFounded = false;
                    foreach (var item in newList)
                    {
                        if (item == first)
                        {
                            rates.Add(item);
                            firstFounded = true;
                        }
                        else if (item == last)
                        {
                            rates.Add(item);
                            break;
                        }
                        else if (firstFounded)
                        {
                            rates.Add(item);
                        }
                    }
                }
            }

            for (int i = 0; i < rates.Count; i++)
            {
                var item = new RefinancingRateResultItem();

                // The first span is clipped to startDate and the last to stopDate, while middle
                // spans keep their own bounds; when there is only one span, both of its ends are
                // clipped.
                item.StartDate = i == 0 ? startDate : rates[i].StartDate;
                item.StopDate = (rates[i].StopDate.HasValue && i != rates.Count - 1) ? rates[i].StopDate.Value : stopDate;

                // The whole-month length of the clipped span, raised to at least 1, picks the
                // tier, so a ten-day span is priced as one month.
                int countMonths = GetMonthsBetween(item.StartDate, item.StopDate);
                if (countMonths < 1)
                    countMonths = 1;

                item.Rate = rates[i].GetRate(countMonths);
                item.Coef = rates[i].GetCoef(countMonths);

                // Interest divides by 360 and ignores Coef, while a penalty multiplies by Coef and
                // divides by 365. Example: 30 days at 8% on 100000 gives 30 × 0.08 × 100000 / 360
                // = 666.666..., rounded to two places. As a penalty with Coef 1 the same inputs
                // give 657.534..., rounded the same way.
                if (!isPeni)
                    item.Sum = (Sector.Core.Utils.Round(item.CountDays * (item.Rate / 100M) * sum / 360M, 2).Normalize());
                else
                    item.Sum = (Sector.Core.Utils.Round(item.CountDays * (item.Rate / 100M) * sum * item.Coef / 365M, 2).Normalize());

                item.Value = sum;

                result.List.Add(item);
            }

            result.IsSuccess = true;
            result.Error = "";

            return result;
        }

        /// <summary>
        /// Counts whole calendar months between two dates given in either order and drops a partial
        /// final month. From the 31st of one month to the 1st of the month two later, the raw
        /// difference is 2, but adding two months lands past the end date and 1 &lt; 31, so the
        /// result is 1. From the 15th to the 15th two months later, the result is 2.
        /// </summary>
        private static int GetMonthsBetween(DateTime from, DateTime to)
        {
            if (from > to) return GetMonthsBetween(to, from);

            var monthDiff = (Math.Abs((to.Year * 12) + (to.Month - 1)) - ((from.Year * 12) + (from.Month - 1)));

            if (from.AddMonths(monthDiff) > to || to.Day < from.Day)
            {
                return monthDiff - 1;
            }
            else
            {
                return monthDiff;
            }
        }

        /// <summary>
        /// Helpers for Normalize: the divisor used to strip decimal digits, and a mask that keeps
        /// the low 32 bits when the mantissa is written back.
        /// </summary>
        private static readonly BigInteger Ten = new BigInteger(10);
        private static readonly BigInteger UInt32Mask = new BigInteger(uint.MaxValue);

        /// <summary>
        /// Removes trailing zeros by lowering the scale while the 96-bit unscaled integer divides
        /// evenly by ten, keeping both value and sign. Example: 7.750 is 7750 at scale 3, becomes
        /// 775 at scale 2, and stops there because 775 leaves a remainder. Zero at any scale ends
        /// at scale 0.
        /// </summary>
        private static decimal Normalize(decimal input)
        {
            int[] bits = decimal.GetBits(input);

            BigInteger a = new BigInteger((uint)bits[0]);
            BigInteger b = new BigInteger((uint)bits[1]);
            BigInteger c = new BigInteger((uint)bits[2]);
            BigInteger unscaled = a + (b << 32) + (c << 64);

            // decimal.GetBits keeps the sign in bit 31 and the scale in bits 16 to 23 of the
            // fourth element.
            int sign = bits[3] & int.MinValue;
            int scale = (bits[3] & 0x00FF0000) >> 16;

            while (scale > 0)
            {
                BigInteger remainder;
                BigInteger quotient = BigInteger.DivRem(unscaled, Ten, out remainder);
                if (remainder != BigInteger.Zero)
                    break;
                scale--;
                unscaled = quotient;
            }
            // Writes the mantissa back as three 32-bit words; it can only have shrunk, so it still
            // fits in 96 bits.
            bits[3] = (scale << 16) | sign;
            bits[0] = (int)(uint)(unscaled & UInt32Mask);
            unscaled >>= 32;
            bits[1] = (int)(uint)(unscaled & UInt32Mask);
            unscaled >>= 32;
            bits[2] = (int)(uint)(unscaled & UInt32Mask);
            return new decimal(bits);
        }

        private static readonly List<RefinancingRate> list = new List<RefinancingRate>(); //Список всех действующих ставок

        /// <summary>
        /// Set after the first Load so that later calls return at once; the list is never cleared,
        /// so it holds a single load.
        /// </summary>
        private static bool isLoaded = false;
    }

    /// <summary>
    /// One rate period, valid from StartDate through StopDate inclusive, where a null StopDate
    /// means still in force. It holds tiers keyed by month count.
    /// </summary>
    public class RefinancingRate
    {
        public DateTime StartDate { get; set; }

        public DateTime? StopDate { get; set; }

        public string Number { get; set; } //№ указания ЦБ РФ

        public List<MonthRate> Rates { get { return rates; } }

        /// <summary>
        /// Expects tiers in descending CountMonths order, as Load reads them. The first tier whose
        /// CountMonths is strictly below countMonths wins, otherwise the last one. Example: with
        /// tiers 12, 6 and 0, a countMonths of 8 gives the 6 tier, and so does 12, because 12 is
        /// not greater than 12. A single tier is returned whatever the count, and no tiers throws.
        /// </summary>
        public decimal GetRate(int countMonths)
        {
            if (rates.Count == 0)
                throw new Exception("Rate not found.");

            if (rates.Count == 1)
                return rates[0].Rate;

            foreach (var item in rates)
            {
                if (countMonths > item.CountMonths)
                    return item.Rate;
            }

            return rates.Last().Rate;
        }

        /// <summary>
        /// Picks the tier by the same rule as GetRate and returns its Coef.
        /// </summary>
        public decimal GetCoef(int countMonths)
        {
            if (rates.Count == 0)
                throw new Exception("Coef not found.");

            if (rates.Count == 1)
                return rates[0].Coef;

            foreach (var item in rates)
            {
                if (countMonths > item.CountMonths)
                    return item.Coef;
            }

            return rates.Last().Coef;
        }

        private readonly List<MonthRate> rates = new List<MonthRate>();
    }

    public class MonthRate
    {
        public int CountMonths { get; set; }

        public decimal Rate { get; set; }

        public decimal Coef { get; set; }
    }

    /// <summary>
    /// Holds the result of one Calc call: List has the priced spans, and Sum totals them afresh on
    /// every read.
    /// </summary>
    public class RefinancingRateResult
    {
        public decimal Value { get; set; } //Сумма долга

        public List<RefinancingRateResultItem> List { get { return list; } }

        public decimal Sum { get { return list.Sum(a => a.Sum); } }

        public bool IsSuccess { get; set; }

        public string Error { get; set; }


        private readonly List<RefinancingRateResultItem> list = new List<RefinancingRateResultItem>();
    }

    public class RefinancingRateResultItem
    {
        public decimal Value { get; set; } //Сумма долга

        public DateTime StartDate { get; set; }

        public DateTime StopDate { get; set; }

        public string Period { get { return string.Format("{0}-{1}", StartDate.ToString("dd.MM.yyyy"), StopDate.ToString("dd.MM.yyyy")); } }

        /// <summary>
        /// Both ends count, so a span from the 1st to the 31st is 31 days; Calc multiplies this
        /// count into the sum.
        /// </summary>
        public int CountDays { get { return (StopDate - StartDate).Days + 1; } }

        public decimal Rate { get; set; }

        public decimal Coef { get; set; }

        public decimal Sum { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", Period, CountDays, Rate, Sum);
        }
    }
}
