using BrokerDataClasses;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerRv2Tests
    {
        [TestMethod]
        public void Pgc_WithItsDeclaration_IsSavedAndReadBack()
        {
            var dt = new GTD();
            dt.g18.List.Add(new TransportMeans { TransportIdentifier = "A1" });
            var pgc = new PGC { DT = dt };
            pgc.g18.List.Add(new BrokerDataClasses.Transit.TransportMeans { TransportIdentifier = "T1" });
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<Root>" + pgc.BuildXmlProperties() + "</Root>");
            var loaded = new PGC();
            loaded.LoadFromXmlNode(doc.DocumentElement);
            Assert.AreEqual("A1", loaded.DT.g18.List[0].TransportIdentifier);
            Assert.AreEqual("T1", loaded.g18.List[0].TransportIdentifier);
        }
    }
}
