using System.Xml;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SolroVan;

namespace Tests
{
    [TestClass]
    public class SolroVanTests
    {
        private static XmlDocument Xml(string text)
        {
            var document = new XmlDocument();
            document.LoadXml(text);
            return document;
        }

        [TestMethod]
        public void MergeCopiesTemplateAttributesAndAddsMissingNodes()
        {
            var template = Xml("<doc v='2'><a x='1'><b>T</b><e>T</e></a><r n='1'/><c y='t'>T</c></doc>");
            var elCopy = Xml("<doc old='o'><a><k z='k'>K</k><e>C</e></a><r/><r/></doc>");

            XmlDocument result = MergeElCopy.Merge(template, elCopy);

            // Template attributes replace the copy's; unmatched elements keep theirs; a repeated
            // name matches the template's first element; existing text stays, missing nodes come
            // whole from the template.
            Assert.AreEqual("<doc v=\"2\"><a x=\"1\"><k z=\"k\">K</k><e>C</e><b>T</b></a><r n=\"1\" /><r n=\"1\" /><c y=\"t\">T</c></doc>",
                result.DocumentElement.OuterXml);
            Assert.AreEqual("<doc old=\"o\"><a><k z=\"k\">K</k><e>C</e></a><r /><r /></doc>", elCopy.DocumentElement.OuterXml);
        }
    }
}
