/*
 * Regression tests for the DTS1 and DTS-2 customs value documents. The tests load a stored GTD
 * declaration from the deployed TST-85 folder and change its table-costs block. They check that
 * DTS1.Assign copies the G7v and G8/G9 texts, and that G7v alone yields an additional-information
 * entry. They also check that the cost fields round and sum to the expected declared value. Two
 * tests change RoundProperty settings and put the table-cost round mode back in finally. An
 * ignored Excel test reads a cell back through ReadCellFromXlsx and LoadPart, which parse the xlsx
 * package directly.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using global::Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace DocumentsTest.DTS
{
    /// <summary>
    /// DeploymentItem copies the TST-85 folder into the test deployment directory under the same
    /// relative path, which is where the tests look for HasDTS.xd3.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-85", @"TestDocuments\TST-85")]
    public class Dts1RegressionTests : UnitTests.BaseDbTest
    {
        /// <summary>
        /// Tables costs text for G7A/G7V must still be mirrored from the GTD into DTS1.
        /// </summary>
        [TestMethod]
        public void Assign_Copies_G7vTxt_From_GTD_TableCosts()
        {
            var firstGtdPath = Path.Combine(fDocPath, "TST-85", "HasDTS.xd3");
            // Fails early with a plain assert when the deployed sample file is absent, instead of
            // failing inside LoadFromFile.
            Assert.IsTrue(File.Exists(firstGtdPath));

            var gtd = new GTD(null, null);
            gtd.LoadFromFile(firstGtdPath);

            // A fresh GUID suffix makes the text unique, so the final assert can only pass if
            // Assign copied this value and not one already stored in the file.
            var expectedText = "UT_G7V_" + Guid.NewGuid().ToString("N");
            // The loaded file must contain a DTS1 table-costs block, or the assignments below
            // would throw a NullReferenceException.
            Assert.IsNotNull(gtd.TableCosts?.Dts1);
            gtd.TableCosts.Dts1.g7a = true;
            gtd.TableCosts.Dts1.g7v = true;
            gtd.TableCosts.Dts1.g7v_txt = expectedText;

            // The DTS1 is built empty, so the G7v_str checked below can only come from the Assign
            // call on the next line.
            var dts1 = new DTS1(null, 1, false, null, null);
            ((SaveObject)dts1).Assign(gtd);

            Assert.AreEqual(expectedText, dts1.G7v_str);
        }

        /// <summary>
        /// Legacy G8/G9A/G9B graph texts must still be mirrored from the GTD into DTS1.
        /// </summary>
        [TestMethod]
        public void Assign_Copies_Legacy_Graph_Texts_From_GTD_TableCosts()
        {
            var firstGtdPath = Path.Combine(fDocPath, "TST-85", "HasDTS.xd3");
            Assert.IsTrue(File.Exists(firstGtdPath));

            var gtd = new GTD(null, null);
            gtd.LoadFromFile(firstGtdPath);

            Assert.IsNotNull(gtd.TableCosts?.Dts1);
            // Each text gets its own GUID, so a crossed mapping such as g9a into G9b_str fails the
            // asserts.
            gtd.TableCosts.Dts1.g8_txt = "UT_G8_" + Guid.NewGuid().ToString("N");
            gtd.TableCosts.Dts1.g9a_txt = "UT_G9A_" + Guid.NewGuid().ToString("N");
            gtd.TableCosts.Dts1.g9b_txt = "UT_G9B_" + Guid.NewGuid().ToString("N");

            var dts1 = new DTS1(null, 1, false, null, null);
            ((SaveObject)dts1).Assign(gtd);

            // g8_txt is expected in G8b_str, not in a property named plainly after G8.
            Assert.AreEqual(gtd.TableCosts.Dts1.g8_txt, dts1.G8b_str);
            Assert.AreEqual(gtd.TableCosts.Dts1.g9a_txt, dts1.G9a_str);
            Assert.AreEqual(gtd.TableCosts.Dts1.g9b_txt, dts1.G9b_str);
        }

        /// <summary>
        /// Additional information entry must be included when G7v is filled, even if G7b is false.
        /// </summary>
        [TestMethod]
        public void AdditionalInformation_DoesNotRequire_G7b_When_G7v_Filled()
        {
            // G7b is false on purpose: the entry must still appear because G7v is set and G7v_str
            // holds text.
            var dts1 = new DTS1(null, 1, false, null, null)
            {
                G7a = true,
                G7b = false,
                G7v = true,
                G7v_str = "DETAILS"
            };

            var additionalInformation = dts1.AdditionalInformation;

            // Exactly one entry is expected, with kind code 1 and the G7v text as its description.
            Assert.AreEqual(1, additionalInformation.Count);
            Assert.AreEqual(1, additionalInformation[0].KindCode);
            Assert.AreEqual("DETAILS", additionalInformation[0].Description);
        }

        /// <summary>
        /// DTS1: G11a2 uses OTR rounding and matches the declared customs value.
        /// </summary>
        [TestMethod]
        public void GoodyCost_G11a2_Uses_OtrRounding_And_Matches_DtCustomsValue()
        {
            // The round mode is read before any change so that the finally block can put it back.
            var oldMode = BrokerDataClasses.AppData.Properties.RoundProperty.TableCostRoundMode;
            try
            {
                // Bank rounding takes halves to the even digit, which decides the expected G11a_2
                // below.
                RoundProperty.UseBankRounding = true;
                var goodyCost = new GoodyCost(new DTS1(null, 1, false, null, null)
                {
                    CurrencyContractRate = 555.3M,
                    USDRate = 474.9M
                });
                ((SaveObject)goodyCost).IsLoaded = true;
                // Worked numbers: 20.65 × 555.3 = 11466.945, which rounds half to even to the
                // expected 11466.94; adding G15 344.06 and G17 792.77 gives 12603.77.
                goodyCost.G11a_1 = 20.65M;
                goodyCost.G15 = 344.06M;
                goodyCost.G17 = 792.77M;
                // The declared customs value equals that sum, so the test expects G25a to match it
                // and no customs value error.
                goodyCost.CustomsValue = 12603.77M;

                Assert.AreEqual(11466.94M, goodyCost.G11a_2);
                Assert.AreEqual(12603.77M, goodyCost.G25a);
                Assert.IsFalse(goodyCost.IsErrorCustomsValue);
            }
            finally
            {
                // Runs even when an assert fails, so later tests see the round mode read at the
                // start.
                RoundProperty.TableCostRoundMode = oldMode;
            }
        }

        /// <summary>
        /// DTS (ДТС-2) method 1: G11a2 uses OTR rounding and matches G25a declared customs value.
        /// </summary>
        [TestMethod]
        public void Dts2_Method61_G11a2_Uses_OtrRounding_And_Matches_DtCustomsValue()
        {
            var oldMode = BrokerDataClasses.AppData.Properties.RoundProperty.TableCostRoundMode;
            try
            {
                RoundProperty.UseBankRounding = true;
                // The header carries the same two rates as the DTS1 test, with the deal rate in
                // DealCurrencyRate61 and method 6 on base method 1.
                var header = new DTSout_CUType(null)
                {
                    FormDTS = 2,
                    CustomsCostMethodCode = "6",
                    BaseMethodCode = "1",
                    CurrencyCode = "KZT",
                    DateCalculate = new DateTime(2026, 4, 16),
                    DealCurrencyRate61 = 555.3M,
                    USDRate = 474.9M
                };
                var goods = new GoodsCustomsCostType(header)
                {
                    IsLoaded = true,
                    MethodNumberCode = "6",
                    BaseMethodNumberCode = "1"
                };
                header.DTSout_CUGoodsCustomsCost.Add(goods);
                // Each calculation part is marked loaded before its amounts are set, as the goods
                // entry is above.
                var calc = goods.DTS_CUCustomsCostCalculation.DTSMethod1;
                ((SaveObject)calc.Method1CalculationBasis).IsLoaded = true;
                ((SaveObject)calc.Method1AdditionalSum).IsLoaded = true;
                ((SaveObject)calc.Method1Deduction).IsLoaded = true;
                // Same figures as the DTS1 test: 20.65 × 555.3 = 11466.945, rounded half to even
                // to 11466.94, then plus 344.06 and 792.77 gives 12603.77.
                calc.Method1CalculationBasis.DealCurrencyAmount = 20.65M;
                calc.Method1AdditionalSum.IntellectualPropertyPayment = 344.06M;
                calc.Method1AdditionalSum.BorderTransportCharges = 792.77M;

                Assert.AreEqual(11466.94M, calc.Method1CalculationBasis.DealNationalAmount);
                Assert.AreEqual(11466.94M, calc.Method1CalculationBasis.BasisNationalAmount);
                Assert.AreEqual(12603.77M, goods.NationalDeclaredCustomsCost);
                // 12603.77 / 474.9 ≈ 26.5398, which rounds to 26.54.
                Assert.AreEqual(26.54M, goods.DollarDeclaredCustomsCost);
            }
            finally
            {
                RoundProperty.TableCostRoundMode = oldMode;
            }
        }

        /// <summary>
        /// Excel for DTS1 must write the G7v text into cell B33.
        /// </summary>
        [TestMethod]
        [Ignore]
        public void ExportExcel_Writes_G7v_Text_To_B30()
        {
            // MSTest skips this test because of Ignore. When run, it needs the dts1.xlsx template
            // under the Templates folder of fAppPath.
            var expectedText = "UT_G7V_" + Guid.NewGuid().ToString("N");
            var dts1 = new DTS1(null, 1, false, null, null);
            dts1.G7a = true;
            dts1.G7v = true;
            dts1.G7v_str = expectedText;

            var templatePath = Path.Combine(fAppPath, "Templates", "dts1.xlsx");
            // A GUID in the temp file name keeps repeated runs from writing over each other.
            var outputPath = Path.Combine(Path.GetTempPath(), "dts1_" + Guid.NewGuid().ToString("N") + ".xlsx");

            PrintDTS1.ExportExcel(dts1, templatePath, outputPath);

            Assert.IsTrue(File.Exists(outputPath));
            Assert.AreEqual(expectedText, ReadCellFromXlsx(outputPath, "B33"));
        }

        /// <summary>
        /// Returns the text of one cell of the first worksheet by opening the xlsx as an OPC
        /// package and reading its XML, with no Excel involved.
        /// </summary>
        private static string ReadCellFromXlsx(string xlsxPath, string cellRef)
        {
            // Opened read-only; the package is disposed when the method returns, after the needed
            // parts have been parsed.
            using (var package = Package.Open(xlsxPath, FileMode.Open, FileAccess.Read))
            {
                var sheetXml = LoadPart(package, "/xl/worksheets/sheet1.xml");
                // Matching on local names ignores the SpreadsheetML namespace; First throws if the
                // sheet has no cell with that reference.
                var cell = sheetXml.Descendants()
                    .First(x => x.Name.LocalName == "c" && (string)x.Attribute("r") == cellRef);
                var type = (string)cell.Attribute("t");

                // Inline strings keep their text in a t child of the cell.
                if (type == "inlineStr")
                {
                    return cell.Descendants().FirstOrDefault(x => x.Name.LocalName == "t")?.Value ?? "";
                }

                // Other cells keep their value in v, and a missing v gives an empty string.
                var raw = cell.Descendants().FirstOrDefault(x => x.Name.LocalName == "v")?.Value ?? "";
                // For shared strings, v holds a zero-based index into the t texts of
                // sharedStrings.xml, so a raw "3" returns the fourth text.
                if (type == "s")
                {
                    var sharedStringsXml = LoadPart(package, "/xl/sharedStrings.xml");
                    var sharedStrings = sharedStringsXml.Descendants()
                        .Where(x => x.Name.LocalName == "t")
                        .Select(x => x.Value)
                        .ToList();
                    return sharedStrings[int.Parse(raw)];
                }

                // Numbers and other cell types come back as their raw text.
                return raw;
            }
        }

        /// <summary>
        /// Loads one package part as XML; GetPart throws if the part does not exist.
        /// </summary>
        private static XDocument LoadPart(Package package, string uri)
        {
            using (var stream = package.GetPart(new Uri(uri, UriKind.Relative)).GetStream(FileMode.Open, FileAccess.Read))
            {
                // XDocument.Load reads the whole stream, so the returned document stays usable
                // after the stream is disposed.
                return XDocument.Load(stream);
            }
        }

    }
}
