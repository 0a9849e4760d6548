using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerPaymentsTests
    {
        private static GTDGoody Goody(GTD gtd, params (string code, decimal amount)[] lines)
        {
            var goody = new GTDGoody();
            foreach (var line in lines)
            {
                goody.g47.List.Add(new G47Item(goody) { PaymentModeCode = line.code, PaymentAmount = line.amount });
            }
            gtd.Goodys.Add(goody);
            return goody;
        }

        [TestMethod]
        public void DoCalcGB_SumsBox47ByPaymentCode()
        {
            var gtd = new GTD();
            Goody(gtd, ("1010", 100M), ("2010", 50M));
            Goody(gtd, ("2010", 25.5M));
            Goody(gtd, ("2010", 1000M)).IsTotalGoody = true;
            var duty = new GBItem(gtd) { PaymentModeCode = "2010" };
            var other = new GBItem(gtd) { PaymentModeCode = "5010", SumDT = 7M };
            gtd.gB.List.Add(duty);
            gtd.gB.List.Add(other);

            gtd.DoCalcGB(false, true);

            Assert.AreEqual(75.5M, duty.SumDT);
            Assert.AreEqual(7M, other.SumDT);

            gtd.IsLockGB = true;
            duty.SumDT = 0;
            gtd.DoCalcGB(false, true);
            Assert.AreEqual(0M, duty.SumDT);
        }

        [TestMethod]
        public void CorrectionBox47_ResultListFollowsList()
        {
            var g47 = new G47KDTKTS(null);
            var first = new G47ItemKDTKTS(null);
            var second = new G47ItemKDTKTS(null);
            g47.List.Add(first);
            g47.List.Add(second);
            g47.ResultList[0] = second;
            g47.ResultList[1] = first;

            g47.List.Remove(second);

            CollectionAssert.AreEqual(new G47Item[] { first }, g47.ResultList.ToArray());
        }

        [TestMethod]
        public void KtsBoxB_TotalIsSumOfLines()
        {
            var gb = new KTSGB(null);
            gb.List.Add(new KTSGBItem(null) { PaymentAmount = 10.25M });
            gb.List.Add(new KTSGBItem(null) { PaymentAmount = 4.75M });

            gb.CalcTotalAmount();

            Assert.AreEqual(15M, gb.TotalAmount);
            Assert.IsTrue(gb.HasData);
        }
    }
}
