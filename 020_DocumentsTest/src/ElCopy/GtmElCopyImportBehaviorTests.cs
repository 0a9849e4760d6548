/*
 * Tests how importing an electronic copy into a GTD fills the column 40 preceding-document rows,
 * their 31.11 list and the G44 country code. For each behavior scenario, a default GTD is exported
 * through ElCopyHelper.CreateElCopy as a seed XML. Its ESADout_CUPrecedingDocument blocks are then
 * replaced with copies of those in a diagnostic file, and the merged file is imported into a fresh
 * GTD through GTDService.ImportElCopy. The real-file test imports the diagnostic XML unchanged and
 * compares each goods item's country code with values read straight from that XML. Diagnostic
 * files are searched for in several folders, and the test becomes inconclusive when none is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;

namespace DocumentsTest.ElCopy
{
    [TestClass]
    [DeploymentItem(@"ElCopy\Diagnostics", @"ElCopy\Diagnostics")]
    public class GtmElCopyImportBehaviorTests : BaseDbTest
    {
        /// <summary>
        /// Expects the IM60 row's document and goods numbers to arrive, while a block with no
        /// ComponentName leaves the description and the 31.11 list empty.
        /// </summary>
        [TestMethod]
        public void Import_From_Gtm_Behavior01_Im60_Without_ComponentName()
        {
            GTD gtd = ImportFromDiagnostic("Behavior01_IM60_ComponentNameFiltered.xml", "behavior01");

            GTDGoody goody = GetGoodyWithG40(gtd);

            Assert.AreEqual(1, goody.g40.List.Count, "Ожидалась одна строка в гр.40.");
            DocG40 row = goody.g40.List[0];
            Assert.AreEqual("IM60", row.DocNumber, "Номер предшествующего документа должен импортироваться из XML.");
            Assert.AreEqual("10", row.GoodNumber, "Номер товара предшествующего документа должен импортироваться из XML.");
            Assert.IsTrue(string.IsNullOrWhiteSpace(row.GoodDecscription), "ComponentName отсутствует, поэтому GoodDecscription должен быть пустым.");
            Assert.AreEqual(0, goody.g40.El_G31_11_List.Count, "31.11 должен быть пустым при отсутствии ComponentName в гр.40.");
        }

        /// <summary>
        /// Same expectation as the IM60 scenario, applied to an EXP77 preceding document with goods
        /// number 20.
        /// </summary>
        [TestMethod]
        public void Import_From_Gtm_Behavior02_Exp77_Without_ComponentName()
        {
            GTD gtd = ImportFromDiagnostic("Behavior02_EXP77EXP78_GoodsSTZAndComponentFiltered.xml", "behavior02");

            GTDGoody goody = GetGoodyWithG40(gtd);

            Assert.AreEqual(1, goody.g40.List.Count, "Ожидалась одна строка в гр.40.");
            DocG40 row = goody.g40.List[0];
            Assert.AreEqual("EXP77", row.DocNumber);
            Assert.AreEqual("20", row.GoodNumber);
            Assert.IsTrue(string.IsNullOrWhiteSpace(row.GoodDecscription), "ComponentName отсутствует, поэтому GoodDecscription должен быть пустым.");
            Assert.AreEqual(0, goody.g40.El_G31_11_List.Count, "31.11 должен быть пустым при отсутствии ComponentName в гр.40.");
        }

        /// <summary>
        /// Row order is asserted: the row with goods number 100 must come before the one with 200,
        /// and the 31.11 list must follow the same order.
        /// </summary>
        [TestMethod]
        public void Import_From_Gtm_Behavior03_Sorting_And_ComponentNames()
        {
            GTD gtd = ImportFromDiagnostic("Behavior03_PTSortingWithG44Disabled.xml", "behavior03");

            GTDGoody goody = GetGoodyWithG40(gtd);

            Assert.AreEqual(2, goody.g40.List.Count, "Ожидались две строки в гр.40.");
            Assert.AreEqual("100", goody.g40.List[0].GoodNumber, "Первая строка должна соответствовать NON PT item.");
            Assert.AreEqual("NON PT ITEM", goody.g40.List[0].GoodDecscription);
            Assert.AreEqual("200", goody.g40.List[1].GoodNumber, "Вторая строка должна соответствовать PT item.");
            Assert.AreEqual("PT ITEM", goody.g40.List[1].GoodDecscription);
            Assert.AreEqual(2, goody.g40.El_G31_11_List.Count, "31.11 должен отображать обе строки, у которых заполнен ComponentName в гр.40.");
            Assert.AreEqual("NON PT ITEM", goody.g40.El_G31_11_List[0].DocG40.GoodDecscription);
            Assert.AreEqual("PT ITEM", goody.g40.El_G31_11_List[1].DocG40.GoodDecscription);
        }

        /// <summary>
        /// A prepared ComponentName must be taken into the row description as it stands and must
        /// also produce one 31.11 entry pointing to that row.
        /// </summary>
        [TestMethod]
        public void Import_From_Gtm_Behavior04_ComponentNamePrepared()
        {
            GTD gtd = ImportFromDiagnostic("Behavior04_ComponentNamePrepared.xml", "behavior04");

            GTDGoody goody = GetGoodyWithG40(gtd);

            Assert.AreEqual(1, goody.g40.List.Count, "Ожидалась одна строка в гр.40.");
            DocG40 row = goody.g40.List[0];
            Assert.AreEqual("ABC", row.DocNumber);
            Assert.AreEqual("1", row.GoodNumber);
            Assert.AreEqual("MIXED NAME", row.GoodDecscription, "При загрузке должен импортироваться уже подготовленный ComponentName.");
            Assert.AreEqual(1, goody.g40.El_G31_11_List.Count, "31.11 должен показывать строку при наличии ComponentName в гр.40.");
            Assert.AreEqual("MIXED NAME", goody.g40.El_G31_11_List[0].DocG40.GoodDecscription);
        }

        /// <summary>
        /// Expected values come from up to five goods items that have a non-blank country code,
        /// taken in ascending goods-number order.
        /// </summary>
        [TestMethod]
        public void Import_From_Gtm_RealFile_G44CountryCode_IsImported_AsAlpha2()
        {
            string realFile = ResolveDiagnosticPath("GTM_20260319_094251_SP611680155.xml");
            Dictionary<int, string> expectedCountryCodes = ExtractExpectedPresentedDocumentCountryCodes(realFile, takeCount: 5);

            // Without at least one expected code, the loop below would run zero times and the test
            // would pass without checking anything.
            Assert.IsTrue(expectedCountryCodes.Count > 0, "В тестовом GTM-файле не найдены страны выдачи документа в графе 44.");

            GTD gtd = ImportRawElCopy(realFile);

            foreach (KeyValuePair<int, string> pair in expectedCountryCodes)
            {
                GTDGoody goody = gtd.Goodys.FirstOrDefault(x => x.GoodyNum == pair.Key);
                Assert.IsNotNull(goody, "После импорта не найден товар с номером {0}.", pair.Key);

                // Only the first G44 entry with a non-blank CountryCode is compared, so any
                // further entries of the same goods item go unchecked.
                G44_Data g44 = goody.g44.List.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.CountryCode));
                Assert.IsNotNull(g44, "После импорта у товара {0} не найден документ гр.44 с заполненным CountryCode.", pair.Key);
                Assert.AreEqual(pair.Value, g44.CountryCode, "Неверно импортирован CountryCode для товара {0}.", pair.Key);
                Assert.IsTrue(IsAlpha2CountryCode(g44.CountryCode), "CountryCode должен быть буквенным alpha-2 кодом. Товар {0}.", pair.Key);
            }
        }

        /// <summary>
        /// Builds the merged import file for the scenario and imports it into a new GTD configured
        /// like the seed. IsDataLoading stays true through LoadDefaultsGTD and the import and is
        /// cleared afterwards. The GTD is then marked as entered, editable and of type DT for the
        /// current user.
        /// </summary>
        private static GTD ImportFromDiagnostic(string diagnosticFileName, string scenarioName)
        {
            string sourceFile = ResolveDiagnosticPath(diagnosticFileName);
            string importableFile = BuildImportableElCopyWithPrecedingDocs(sourceFile, scenarioName);

            GTD gtd = new GTD(null)
            {
                Comment = "imported-gtm-diagnostic",
                IsDataLoading = true,
                IsLoadCurrencyList = false,
                NumID = "GTM-IMPORT-TEST"
            };

            gtd.LoadDefaultsGTD();
            // Reassigning NumID after LoadDefaultsGTD ensures the test identifier holds, whatever
            // the defaults set.
            gtd.NumID = "GTM-IMPORT-TEST";

            GTDService.ImportElCopy(importableFile, gtd, gtd.Resolution);
            gtd.IsDataLoading = false;
            gtd.IsReadOnly = false;
            gtd.Status = Status.Entered;
            gtd.UserID = AppData.UserID;
            gtd.fDocTypeID = DocType.DT;

            return gtd;
        }

        /// <summary>
        /// Same setup and finishing steps as ImportFromDiagnostic, but the given XML is imported
        /// unchanged, with no seed merging.
        /// </summary>
        private static GTD ImportRawElCopy(string xmlPath)
        {
            GTD gtd = new GTD(null)
            {
                Comment = "imported-gtm-real-file",
                IsDataLoading = true,
                IsLoadCurrencyList = false,
                NumID = "GTM-IMPORT-REAL-FILE-TEST"
            };

            gtd.LoadDefaultsGTD();
            gtd.NumID = "GTM-IMPORT-REAL-FILE-TEST";
            GTDService.ImportElCopy(xmlPath, gtd, gtd.Resolution);
            gtd.IsDataLoading = false;
            gtd.IsReadOnly = false;
            gtd.Status = Status.Entered;
            gtd.UserID = AppData.UserID;
            gtd.fDocTypeID = DocType.DT;

            return gtd;
        }

        /// <summary>
        /// Returns the path of a new XML that has the seed's structure but carries the diagnostic
        /// file's preceding-document blocks. Both temporary names include the scenario and a GUID
        /// in N format, for example seed_behavior01_ followed by 32 hex digits, so runs do not
        /// collide. If the defaults created no goods item, the seed gets one empty item, since the
        /// copied blocks need an ESADout_CUGoods node to go into.
        /// </summary>
        private static string BuildImportableElCopyWithPrecedingDocs(string diagnosticPath, string scenarioName)
        {
            string seedPath = CreateTempXmlPath(string.Format("seed_{0}_{1:N}.xml", scenarioName, Guid.NewGuid()));
            string importPath = CreateTempXmlPath(string.Format("import_{0}_{1:N}.xml", scenarioName, Guid.NewGuid()));

            GTD seed = new GTD(null)
            {
                Comment = "seed-for-import",
                IsDataLoading = true,
                IsLoadCurrencyList = false,
                NumID = "GTM-IMPORT-TEST"
            };

            seed.LoadDefaultsGTD();
            seed.NumID = "GTM-IMPORT-TEST";
            if (!seed.Goodys.Any())
            {
                seed.Goodys.Add(new GTDGoody(seed));
            }

            ElCopyHelper.CreateElCopy(seed, seedPath);

            XDocument seedDoc = XDocument.Load(seedPath);
            XDocument diagnosticDoc = XDocument.Load(diagnosticPath);

            // Only the first ESADout_CUGoods receives the copied blocks; if the seed had several
            // goods items, the others would get none.
            XElement seedGoods = seedDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "ESADout_CUGoods");
            Assert.IsNotNull(seedGoods, "В seed XML не найден узел ESADout_CUGoods.");

            // Сид после CreateElCopy может содержать служебный шаблонный блок ESADout_CUPrecedingDocument.
            // Для теста удаляем его и заменяем именно на block из diagnostic XML, чтобы покрыть реальные графы 40.
            seedGoods.Elements().Where(x => x.Name.LocalName == "ESADout_CUPrecedingDocument").Remove();

            // Blocks are gathered from anywhere in the diagnostic document, across all of its
            // goods items, copied with the XElement copy constructor and appended in source order
            // after the seed goods' existing children.
            List<XElement> precedingDocuments = diagnosticDoc.Descendants()
                .Where(x => x.Name.LocalName == "ESADout_CUPrecedingDocument")
                .Select(x => new XElement(x)).ToList();

            foreach (XElement precedingDocument in precedingDocuments)
            {
                seedGoods.Add(precedingDocument);
            }

            seedDoc.Save(importPath);
            return importPath;
        }

        /// <summary>
        /// Keeps all temporary files in a StsElCopyImportTests folder under the system temp path;
        /// Directory.CreateDirectory does nothing if the folder already exists.
        /// </summary>
        private static string CreateTempXmlPath(string fileName)
        {
            string dir = Path.Combine(Path.GetTempPath(), "StsElCopyImportTests");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// Returns the first goods item whose column 40 list is non-empty, and fails the test if no
        /// such item exists.
        /// </summary>
        private static GTDGoody GetGoodyWithG40(GTD gtd)
        {
            GTDGoody goody = gtd.Goodys.FirstOrDefault(x => x.g40 != null && x.g40.List != null && x.g40.List.Count > 0);
            Assert.IsNotNull(goody, "После импорта не найден товар с заполненной графой 40.");
            return goody;
        }

        /// <summary>
        /// Candidates are tried in order: the deployed ElCopy\Diagnostics folder under the base
        /// directory, the source-tree folder under the current directory, then a fixed absolute
        /// folder.
        /// </summary>
        private static string ResolveDiagnosticPath(string fileName)
        {
            List<string> candidates = new List<string>
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElCopy", "Diagnostics", fileName),
                Path.Combine(Directory.GetCurrentDirectory(), @"SectorTS", @"Tests", @"DocumentsTest", @"ElCopy", @"Diagnostics", fileName),
                Path.Combine(@"c:\Repos\GTM_8768\GTM.Tests\TestOutput\ElCopyBuilderDiagnostics", fileName)
            };

            // Walks up to eight levels from the current directory and adds the source-tree path at
            // each level, stopping early at the root. The first entry duplicates one already
            // listed, which does not change the result because the first existing candidate wins.
            string current = Directory.GetCurrentDirectory();
            for (int i = 0; i < 8; i++)
            {
                candidates.Add(Path.Combine(current, @"SectorTS", @"Tests", @"DocumentsTest", @"ElCopy", @"Diagnostics", fileName));
                DirectoryInfo parent = Directory.GetParent(current);
                if (parent == null)
                {
                    break;
                }

                current = parent.FullName;
            }

            // Assert.Inconclusive throws, so the return below is reached only with a path that
            // exists.
            string resolved = candidates.FirstOrDefault(File.Exists);
            if (resolved == null)
            {
                Assert.Inconclusive(
                    "Не найден диагностический XML '{0}'. Проверены пути:{1}{2}",
                    fileName,
                    Environment.NewLine,
                    string.Join(Environment.NewLine, candidates));
            }

            return resolved;
        }

        /// <summary>
        /// Reads the expected values straight from the source XML. For each ESADout_CUGoods, it
        /// takes GoodsNumeric and the trimmed CountryCode of the first ESADout_CUPresentedDocument
        /// child. Items with a missing or non-numeric number, which parses to 0, or with a blank
        /// code are dropped. The rest are sorted by number and cut to takeCount. A repeated goods
        /// number would make ToDictionary throw.
        /// </summary>
        private static Dictionary<int, string> ExtractExpectedPresentedDocumentCountryCodes(string xmlPath, int takeCount)
        {
            XDocument xdoc = XDocument.Load(xmlPath);

            return xdoc.Descendants()
                .Where(x => x.Name.LocalName == "ESADout_CUGoods")
                .Select(x =>
                {
                    int goodyNum = TryParseGoodyNum(x.Elements()
                        .FirstOrDefault(e => e.Name.LocalName == "GoodsNumeric")?.Value);

                    XElement presentedDocument = x.Elements()
                        .FirstOrDefault(e => e.Name.LocalName == "ESADout_CUPresentedDocument");

                    string countryCode = presentedDocument?
                        .Elements()
                        .FirstOrDefault(e => e.Name.LocalName == "CountryCode")?
                        .Value ?? string.Empty;

                    return new
                    {
                        GoodyNum = goodyNum,
                        CountryCode = countryCode.Trim()
                    };
                })
                .Where(x => x.GoodyNum > 0 && !string.IsNullOrWhiteSpace(x.CountryCode))
                .OrderBy(x => x.GoodyNum)
                .Take(takeCount)
                .ToDictionary(x => x.GoodyNum, x => x.CountryCode);
        }

        /// <summary>
        /// Returns 0 for null, empty or non-integer text, and the caller filters 0 out as "no goods
        /// number".
        /// </summary>
        private static int TryParseGoodyNum(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// Accepts exactly two uppercase Latin letters after trimming: " DE " passes, while "de" or
        /// "276" fails.
        /// </summary>
        private static bool IsAlpha2CountryCode(string countryCode)
        {
            return !string.IsNullOrWhiteSpace(countryCode)
                && Regex.IsMatch(countryCode.Trim(), "^[A-Z]{2}$");
        }
    }
}
