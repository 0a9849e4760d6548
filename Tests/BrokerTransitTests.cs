using System.Collections.Generic;
using Broker.Transit;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerTransitTests
    {
        /// <summary>
        /// The restriction-sign row of the transit goods selector: its box-37 codes are parsed into
        /// the list the selector matches the regime against; ticking it is reported to the check box.
        /// </summary>
        [TestMethod]
        public void RestrictionSignRowParsesBox37Codes()
        {
            var row = new KZNTM { G37 = "40 00, 51X" };
            CollectionAssert.AreEqual(new List<string> { "4000", "51" }, row.G37List);

            row.G37 = "";
            CollectionAssert.AreEqual(new List<string> { "4000", "51" }, row.G37List);
            Assert.AreEqual("", row.G37);

            string changed = null;
            row.PropertyChanged += (s, e) => changed = e.PropertyName;
            row.IsSelected = true;
            Assert.AreEqual("IsSelected", changed);
        }
    }
}
