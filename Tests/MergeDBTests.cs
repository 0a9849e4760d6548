/*
 * Round-trips typed values through the MergeDB exchange path. Each value is written as a typed XML
 * cell with Converter, the document is zipped and unzipped with ZipUtil, and each cell is read
 * back through Converter and compared with the original. A second test checks that Int64 text
 * keeps values past the Int32 range and maps to SqlDbType.BigInt.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using MergeDB;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class MergeDBTests
    {
        // The .dta body: Export's XML zipped by ZipUtil; Import unzips it and reads the rows back
        // through Converter.
        [TestMethod]
        public void DtaBodyGivesBackTheRows()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // ru-RU uses a comma as the decimal separator, so the round trip and the check on
            // 1234.5 below pass only if Converter writes and reads numbers independently of the
            // thread culture. The finally block puts the saved culture back.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                object[] values = { 7, "Груз <1>", 1234.5m, 2.25d, new DateTime(2025, 12, 31), true, DBNull.Value };
                StringBuilder row = new StringBuilder("<Root><Tables><Table Name=\"GTD\"><KeyFields><ID /></KeyFields><Rows><Row>");
                for (int i = 0; i < values.Length; i++)
                {
                    // The DBNull cell is tagged System.String, yet the assertion below requires it
                    // to come back as DBNull.Value rather than as a string.
                    string type = values[i] == DBNull.Value ? "System.String" : values[i].GetType().ToString();
                    // Escape turns the angle brackets in "Груз <1>" into entities, so the row
                    // stays well-formed XML.
                    row.AppendFormat("<C{0} Type=\"{1}\">{2}</C{0}>", i, type, System.Security.SecurityElement.Escape(Converter.ConvertToString(values[i])));
                }
                row.Append("</Row></Rows></Table></Tables></Root>");
                MemoryStream zip = new MemoryStream();
                ZipUtil.ZipStream(new MemoryStream(Encoding.UTF8.GetBytes(row.ToString())), zip, "file", string.Empty);
                // ZipStream leaves the output positioned at its end, so it is rewound before
                // UnZipStream reads it; the XML stream below is rewound before loading for the
                // same reason.
                zip.Position = 0;

                MemoryStream xml = new MemoryStream();
                ZipUtil.UnZipStream(zip, xml, string.Empty);
                xml.Position = 0;
                XmlDocument doc = new XmlDocument();
                doc.Load(xml);
                XmlNodeList rows = doc.SelectNodes("./Root/Tables/Table/Rows/Row");
                Assert.AreEqual(1, rows.Count);
                for (int i = 0; i < values.Length; i++)
                {
                    XmlNode cell = rows[0].ChildNodes[i];
                    Assert.AreEqual(values[i], Converter.ConvertToObject(cell.InnerText, cell.Attributes["Type"].Value));
                }
                Assert.AreEqual("1234.5", Converter.ConvertToString(1234.5m));

                // ThrowsException requires the exact type Exception, so an unknown type name must
                // not surface as a derived exception.
                Assert.ThrowsException<Exception>(() => Converter.ConvertToObject("1", "No.Such.Type"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [TestMethod]
        public void Int64BeyondInt32RangeIsImportedAsBigInt()
        {
            // 5000000000 is above Int32.MaxValue (2147483647), so the text must be read into a
            // long without passing through int.
            Assert.AreEqual(5000000000L, Converter.ConvertToObject("5000000000", "System.Int64"));
            Assert.AreEqual(SqlDbType.BigInt, Converter.GetDBType("System.Int64"));
        }
    }
}
