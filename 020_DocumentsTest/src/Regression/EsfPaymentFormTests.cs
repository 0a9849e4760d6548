/*
 * Regression tests fix how ImportSFtoXML.MapPaymentForm maps payment-form text to two codes: the
 * cash-settlement wording gives CASH, the non-cash wording NON_CASH, and empty, null or any other
 * input falls back to NON_CASH.
 */
using BrokerDataClasses.CashBlock;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DocumentsTest.Regression
{
    [TestClass]
    public class EsfPaymentFormTests
    {
        [TestMethod]
        public void Nalichnyi_Maps_To_CASH()
        {
            Assert.AreEqual("CASH", ImportSFtoXML.MapPaymentForm("Наличный расчет"));
        }

        [TestMethod]
        public void Beznalichnyi_Maps_To_NON_CASH()
        {
            Assert.AreEqual("NON_CASH", ImportSFtoXML.MapPaymentForm("Безналичный расчет"));
        }

        [TestMethod]
        public void Empty_Defaults_To_NON_CASH()
        {
            Assert.AreEqual("NON_CASH", ImportSFtoXML.MapPaymentForm(""));
            // Null must give the default like empty text, without throwing.
            Assert.AreEqual("NON_CASH", ImportSFtoXML.MapPaymentForm(null));
        }

        [TestMethod]
        public void Unexpected_Value_Defaults_To_NON_CASH()
        {
            Assert.AreEqual("NON_CASH", ImportSFtoXML.MapPaymentForm("что-то другое"));
        }
    }
}
