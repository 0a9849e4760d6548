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

        [TestMethod]
        public void Dts1_OpenedFromFile_RecalculatesG11aInTengeOnEdit()
        {
            var dts = new BrokerDataClasses.DTS.DTS1(null, 1, false, null, null) { CurrencyContractRate = 2M };
            dts.Goodys.Add(new GoodyCost { G11a_1 = 1M, G11a_2 = 2M });
            var text = new System.Text.StringBuilder();
            dts.DoSerialize(text);
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<Root>" + text + "</Root>");
            var opened = new BrokerDataClasses.DTS.DTS1(null, 1, false, null, null);
            opened.LoadFromXmlNode(doc.DocumentElement);
            Assert.AreEqual(2M, opened.Goodys[0].G11a_2);
            opened.Goodys[0].G11a_1 = 5M;
            Assert.AreEqual(10M, opened.Goodys[0].G11a_2);
        }
    }
}
