/*
 * Unit tests of the refinancing rate: threshold lookup by month count, refusal of an early start
 * date, and the inclusive day count and text of a result period.
 */
using System;
using Broker.GTD;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerGTDTests
    {
        [TestMethod]
        public void RefinancingRate_PicksFirstThresholdBelowMonths()
        {
            var rate = new RefinancingRate();
            rate.Rates.Add(new MonthRate { CountMonths = 12, Rate = 9M, Coef = 0.5M });
            rate.Rates.Add(new MonthRate { CountMonths = 0, Rate = 7.75M, Coef = 1M });

            // A threshold applies only when it is strictly below the month count: 6 and 12 fall to
            // the 0-month entry, while 13 passes the 12-month one. With no rates at all, GetRate
            // throws a plain Exception.
            Assert.AreEqual(7.75M, rate.GetRate(6));
            Assert.AreEqual(1M, rate.GetCoef(6));
            Assert.AreEqual(7.75M, rate.GetRate(12));
            Assert.AreEqual(9M, rate.GetRate(13));
            Assert.AreEqual(0.5M, rate.GetCoef(13));
            Assert.ThrowsException<Exception>(() => new RefinancingRate().GetRate(1));
        }

        [TestMethod]
        public void RefinancingCalc_RefusesPeriodBefore2011()
        {
            // A start one day before the earliest allowed date is refused with that message, and
            // no rows are produced.
            RefinancingRateResult result = RefinancingRatesContext.Calc(new DateTime(2010, 12, 31), new DateTime(2011, 2, 1), 10000M, false);

            Assert.IsFalse(result.IsSuccess);
            Assert.AreEqual("Укажите дату начала периода не ранее 01.01.2011", result.Error);
            Assert.AreEqual(0, result.List.Count);
        }

        [TestMethod]
        public void RefinancingResultItem_CountsBothEnds()
        {
            // Both ends are counted: the first to the last day of a 31-day month gives 31, and
            // Period joins the two dates as day.month.year separated by a dash.
            var item = new RefinancingRateResultItem { StartDate = new DateTime(2020, 1, 1), StopDate = new DateTime(2020, 1, 31) };

            Assert.AreEqual(31, item.CountDays);
            Assert.AreEqual("01.01.2020-31.01.2020", item.Period);
        }
    }
}
