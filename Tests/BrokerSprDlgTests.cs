using BrokerDataClasses.KTS;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerSprDlgTests
    {
        /// <summary>
        /// The KTS correction dialog splits the code into its six signs and, on OK, hands its value
        /// to the caller's TypeKTSCorrection through the dictionary's Assign.
        /// </summary>
        [TestMethod]
        public void KtsCorrectionCodeIsSplitIntoSignsAndAssignedBack()
        {
            sprTypeKTSCorrectionValue v = new sprTypeKTSCorrectionValue { FullCode = "1/0000/1" };
            Assert.AreEqual("1", v.P1);
            Assert.AreEqual("0000", v.P2 + v.P3 + v.P4 + v.P5);
            Assert.AreEqual("1", v.P6);

            v.P4 = "3";
            TypeKTSCorrection type = new TypeKTSCorrection(null) { Value = "1/0000/1" };
            type.Assign(v);
            Assert.AreEqual("1/0030/1", type.Value);
        }

        /// <summary>
        /// Missing signs stay empty, so the dialog's OK check stops at the first one; an empty code
        /// gives no signs.
        /// </summary>
        [TestMethod]
        public void ShortOrEmptyCodesLeaveTheMissingSignsEmpty()
        {
            sprTypeKTSCorrectionValue v = new sprTypeKTSCorrectionValue { FullCode = "2/01" };
            Assert.AreEqual("2", v.P1);
            Assert.AreEqual("1", v.P3);
            Assert.IsNull(v.P4);
            Assert.IsNull(v.P6);

            v.FullCode = null;
            Assert.IsNull(v.P1);
            Assert.IsNull(v.P2);

            sprTypeKDTCorrectionValue k = new sprTypeKDTCorrectionValue { FullCode = "1234/5" };
            Assert.AreEqual("1", k.P2);
            Assert.AreEqual("4", k.P5);
            Assert.AreEqual("5", k.P6);
            Assert.AreEqual("1234/5", k.Value);
        }
    }
}
