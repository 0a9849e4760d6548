using Broker.Helpers;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerRelatedDocsTests
    {
        private static TransportMeans Tm(string id, bool main)
        {
            return new TransportMeans { TransportIdentifier = id, TransportSign = main };
        }

        [TestMethod]
        public void TrailerToggleRules()
        {
            var truck = Tm("A123", true);
            var trailer = Tm("A123", false);
            var other = Tm("B777", true);
            var list = new[] { truck, trailer, other };
            string comment;

            // A single vehicle or missing input: no toggle, no comment.
            Assert.IsFalse(TransportMeansHelper.CanToggleTrailerMode(truck, new[] { truck }, out comment));
            Assert.IsNull(comment);
            Assert.IsFalse(TransportMeansHelper.CanToggleTrailerMode(null, list, out comment));

            // The first vehicle can never become a trailer.
            Assert.IsFalse(TransportMeansHelper.CanToggleTrailerMode(truck, new[] { truck, other }, out comment));
            StringAssert.Contains(comment, "Первое ТС");

            // A main vehicle that a trailer points to by identifier stays main.
            Assert.IsFalse(TransportMeansHelper.CanToggleTrailerMode(truck, new[] { other, truck, trailer }, out comment));
            StringAssert.Contains(comment, "используется как основное");

            // Unused main vehicles and trailers may be toggled.
            Assert.IsTrue(TransportMeansHelper.CanToggleTrailerMode(other, list, out comment));
            Assert.IsTrue(TransportMeansHelper.CanToggleTrailerMode(trailer, list, out comment));
            Assert.IsNull(comment);
        }
    }
}
