using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BrokerDataClasses.CashBlock;
using CashBlock;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;

namespace Tests
{
    /// <summary>
    /// 034_CashBlock: the act document (.cb3 files, the XML kept in XMLProperties), the ESF and AVR
    /// export, the service sums and the list row's flags.
    /// </summary>
    [TestClass]
    public class CashBlockTests
    {
        private static ActDoc NewAct()
        {
            ActDoc act = new ActDoc();
            act.LoadDefaults();
            act.NumID = "17";
            act.ActDate = new DateTime(2024, 3, 5);
            act.ContractPaymentType = "Наличный расчет";
            act.Supplier.OrganizationName = "ТОО Поставщик";
            act.Supplier.BIN = "123456789012";
            act.Supplier.TengeAccount.Account = "KZ123456789012345678";
            act.Buyer.OrganizationName = "ТОО Покупатель";
            act.Buyer.BIN = "210987654321";
            act.Reciever.C = true;
            act.Services[0].ID = Guid.NewGuid();
            act.Services[0].Name = "Декларирование";
            act.Services[0].Cost = 1120;
            act.Services[0].NDS = 12;
            act.Services[0].CostWithNDS = true;
            act.Services[0].NDSTenge = true;
            act.Services[0].CodeGsvs = "7010";
            return act;
        }

        /// <summary>
        /// Save to file and open from file (bSaveToFile, LoadActFromFile): the act comes back whole,
        /// an emptied date editor (MinValue) is "not set", and the services belong to the new act.
        /// </summary>
        [TestMethod]
        public void Cb3File_RoundTrip()
        {
            ActDoc act = NewAct();
            act.ConsignmentDate = DateTime.MinValue;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cb3");
            try
            {
                act.SaveToFile(file);
                ActDoc loaded = new ActDoc();
                loaded.IsLoaded = false;
                loaded.LoadFromFile(file);
                loaded.IsLoaded = true;

                Assert.AreEqual("17", loaded.GetNumID());
                Assert.AreEqual(new DateTime(2024, 3, 5), loaded.ActDate);
                Assert.IsNull(loaded.ConsignmentDate);
                Assert.AreEqual("KZ123456789012345678", loaded.Supplier.TengeAccount.Account);
                Assert.AreEqual("ТОО Покупатель, 210987654321", loaded.Buyer.StringValue);
                Assert.IsTrue(loaded.Reciever.C);
                Assert.AreEqual(1, loaded.Services.Count);
                Assert.AreEqual("Декларирование", loaded.Services[0].Name);
                Assert.AreSame(loaded, loaded.Services[0].MainObject);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The ESF export reads the act from XMLProperties wrapped in Root, as MainWindow and the
        /// share service do; version 2 adds the payment form and the services' GSVS codes.
        /// </summary>
        [TestMethod]
        public void EsfExport_FromXmlProperties()
        {
            ActDoc act = NewAct();
            act.XMLProperties = XmlPropertiesOf(act);

            ImportSFtoXML req = new ImportSFtoXML();
            ActLoad actLoad = req.LoadAct($"<Root>{act.XMLProperties}</Root>");
            XElement v2 = XElement.Load(req.GetESF_V2_Stream(actLoad, true));
            XElement v1 = XElement.Load(req.GetESF_Stream(actLoad, true));

            XElement invoice = v2.Descendants("invoice").Single();
            Assert.AreEqual("InvoiceV2", (string)invoice.Attribute("version"));
            Assert.AreEqual("17", (string)invoice.Element("num"));
            Assert.AreEqual("05.03.2024", (string)invoice.Element("date"));
            Assert.AreEqual("CASH", (string)invoice.Element("paymentForm"));
            Assert.AreEqual("C", (string)invoice.Descendants("status").Single());
            Assert.AreEqual("7010", (string)invoice.Descendants("gsvsCode").Single());
            Assert.AreEqual("1000.00", (string)invoice.Descendants("totalPriceWithoutTax").Single());
            Assert.AreEqual("120.00", (string)invoice.Descendants("totalNdsAmount").Single());
            Assert.AreEqual("1120.00", (string)invoice.Descendants("totalPriceWithTax").Single());
            Assert.IsFalse(v1.Descendants("paymentForm").Any());
            Assert.IsFalse(v1.Descendants("gsvsCode").Any());

            XElement awp = XElement.Load(req.GetAwpStream(actLoad, true));
            Assert.AreEqual("210987654321", (string)awp.Descendants("recipientTin").Single());
            Assert.AreEqual("1120.00", (string)awp.Descendants("total").Single());
        }

        /// <summary>
        /// The file the send and share windows take is written from XMLProperties and opens as the act.
        /// </summary>
        [TestMethod]
        public void SaveToFileFromXmlProperties_OpensAsTheAct()
        {
            ActDoc act = NewAct();
            act.XMLProperties = XmlPropertiesOf(act);
            act.NumID = "changed after saving";

            string file = act.SaveToFileFromXmlProperties(Path.GetRandomFileName(), true).Result;
            try
            {
                Assert.AreEqual(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar), Path.GetDirectoryName(file));
                ActDoc loaded = new ActDoc();
                loaded.LoadFromFile(file);
                Assert.AreEqual("17", loaded.NumID);
                Assert.AreEqual("Декларирование", loaded.Services.Single().Name);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Export to Excel: a row per service (placeholders skipped) and the act's totals.
        /// </summary>
        [TestMethod]
        public void ExcelExport_ServicesAndTotals()
        {
            ActDoc act = NewAct();
            act.Services.Add(new ActService(act));
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                Assert.IsTrue(new ExcelSaveCB(act, file).ExcelExport(false));
                using (ClosedXML.Excel.XLWorkbook book = new ClosedXML.Excel.XLWorkbook(file))
                {
                    ClosedXML.Excel.IXLWorksheet sheet = book.Worksheet(1);
                    Assert.AreEqual("Декларирование", sheet.Cell(8, 2).GetString());
                    Assert.AreEqual("Итого:", sheet.Cell(9, 2).GetString());
                    Assert.AreEqual(1000m, sheet.Cell(9, 6).GetValue<decimal>());
                    Assert.AreEqual(1120m, sheet.Cell(9, 8).GetValue<decimal>());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The checked export refuses a bad BIN or an IIK that is not 20 Latin characters; the share
        /// path (no check) still builds the file. Only the exact cash wording is CASH.
        /// </summary>
        [TestMethod]
        public void EsfExport_Checks()
        {
            ActDoc act = NewAct();
            act.Supplier.BIN = "12345";
            act.Supplier.TengeAccount.Account = "KZ12345678901234567Б";
            ImportSFtoXML req = new ImportSFtoXML();
            ActLoad actLoad = req.LoadAct($"<Root>{XmlPropertiesOf(act)}</Root>");

            try
            {
                req.GetESF_V2_Stream(actLoad, true);
                Assert.Fail("Ошибки реквизитов не найдены");
            }
            catch (Exception e) when (!(e is AssertFailedException))
            {
                StringAssert.Contains(e.Message, "БИН поставщика");
                StringAssert.Contains(e.Message, "ИИК");
                Assert.IsFalse(e.Message.Contains("БИН покупателя"));
            }
            Assert.IsNotNull(req.GetESF_V2_Stream(actLoad, false));

            Assert.IsTrue(ImportSFtoXML.Rus_Char_Found("KZ12А"));
            Assert.IsFalse(ImportSFtoXML.Rus_Char_Found("KZ123456789012345678"));
            Assert.IsFalse(ImportSFtoXML.Rus_Char_Found(null));
            Assert.AreEqual("CASH", ImportSFtoXML.MapPaymentForm("Наличный расчет"));
            Assert.AreEqual("NON_CASH", ImportSFtoXML.MapPaymentForm("Безналичный расчет"));
            Assert.AreEqual("NON_CASH", ImportSFtoXML.MapPaymentForm(null));
        }

        /// <summary>
        /// A price in conventional units goes by the act's rate, the discount lowers the sum, and VAT
        /// is taken out of a price that includes it or added on top of one that doesn't.
        /// </summary>
        [TestMethod]
        public void ServiceSums()
        {
            ActDoc act = NewAct();
            act.CurrencyRate = 500;
            act.Discount = 10;
            ActService usd = new ActService(act) { ID = Guid.NewGuid(), Name = "Консультация", Cost = 2, Quantity = 3, NDS = 12 };
            act.Services.Add(usd);

            Assert.AreEqual(1000m, usd.CostTenge);
            Assert.AreEqual(2700m, usd.SumWithoutNDS);
            Assert.AreEqual(324m, usd.NDSSum);
            Assert.AreEqual(3024m, usd.Total);

            ActService tenge = act.Services[0];
            Assert.AreEqual(1120m, tenge.CostTenge);
            Assert.AreEqual(108m, tenge.NDSSum);
            Assert.AreEqual(1008m, tenge.Total);

            Assert.IsTrue(new ActService(act).IsEmpty);
        }

        /// <summary>
        /// The list row takes its flags from the reader without writing them back; a change after
        /// loading goes to the act's row (here there is no database, so the write fails).
        /// </summary>
        [TestMethod]
        public void ListRow_FlagsWriteOnlyOutsideLoading()
        {
            DocDataCashBlock row = new DocDataCashBlock { ID = Guid.NewGuid() };
            row.BeginLoad();
            row.Logical1 = true;
            row.Logical2 = true;
            row.EndLoad();
            Assert.IsTrue(row.Logical1 && row.Logical2);

            bool written = false;
            try
            {
                row.Logical2 = false;
            }
            catch (InvalidOperationException)
            {
                written = true;
            }
            Assert.IsTrue(written);
            Assert.IsFalse(row.Logical2);
        }

        /// <summary>
        /// XMLProperties is the act's XML without its root, the form the act keeps it in.
        /// </summary>
        private static string XmlPropertiesOf(ActDoc act)
        {
            string file = Path.GetTempFileName();
            try
            {
                act.SaveToFile(file);
                return string.Concat(XElement.Load(file).Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void CashBlockListShowsTheActSumsAndFlags()
        {
            DocData row = ManagerTests.ListRow("CashBlock", "CashBlock.CashBlockDataShow", "actdoc",
                "insert [actdoc]([ID],[NumID],[Receiver],[NoNDSCost],[NDS],[Price],[IsInvoice],[IsReport]) values(@id,'17',N'ТОО Покупатель',100.00,12.00,112.50,1,0)");
            Assert.AreEqual("17|ТОО Покупатель|100|12|112.5", string.Join("|", row.NumID, row.forwarder, row.Reserve1, row.Reserve2, row.Reserve3));
            Assert.IsTrue(row.Logical1);
            Assert.IsFalse(row.Logical2);
        }
    }
}
