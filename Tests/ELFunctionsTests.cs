/*
 * Exercises format-logical checks on declaration XML, both through a template runner and by
 * calling individual checks through their static Exec. The runner executes the functions attached
 * to a template. The Dt format string builds a two-goods declaration whose slots {0}, {1} and {2}
 * inject a header element, an extra delivery-terms element and the second goods' gross weight, so
 * each test varies one field of a passing document. LocalFLKConfig is shared static state, and
 * Cleanup re-enables every check after each test so one that disables them does not silence the
 * rest. The catalog test installs in-memory Tnved and DealCharacter tables through
 * BaseDictSettings and AppData before running catalog-based checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.IO;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using ELFunctions;
using ELFunctions.KTS;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    [TestClass]
    public class ELFunctionsTests
    {
        /// <summary>
        /// Шаблон с заданными функциями (в программе их связи лежат в таблице ELTemplateFunctions).
        /// </summary>
        private class TemplateELFLK : ELFLK
        {
            /// <summary>
            /// Filled by the test, since no database holds the template links here.
            /// </summary>
            public List<ELFunction> Functions = new List<ELFunction>();

            /// <summary>
            /// Returns the test's list whatever template ID is passed, so Exec runs exactly the
            /// functions added.
            /// </summary>
            protected override List<ELFunction> GetTemplateFunctions(int templateID)
            {
                return Functions;
            }
        }

        /// <summary>
        /// With {2} = "8", the second goods' gross weight drops below its net weight of 9, which
        /// the box 35 check reports for goods 2. With "10" it passes.
        /// </summary>
        private const string Dt = "<ESADout_CU xmlns=\"urn:test\">{0}<ESADout_CUGoodsShipment>"
            + "<ESADout_CUMainContractTerms><CUESADDeliveryTerms><DeliveryTermsStringCode>FCA</DeliveryTermsStringCode>{1}</CUESADDeliveryTerms></ESADout_CUMainContractTerms>"
            + "<ESADout_CUGoods><GoodsNumeric>1</GoodsNumeric><GrossWeightQuantity>10</GrossWeightQuantity><NetWeightQuantity>9</NetWeightQuantity></ESADout_CUGoods>"
            + "<ESADout_CUGoods><GoodsNumeric>2</GoodsNumeric><GoodsTNVEDCode>0101210000</GoodsTNVEDCode><GrossWeightQuantity>{2}</GrossWeightQuantity><NetWeightQuantity>9</NetWeightQuantity></ESADout_CUGoods>"
            + "</ESADout_CUGoodsShipment></ESADout_CU>";

        [TestCleanup]
        public void Cleanup()
        {
            LocalFLKConfig.EnableAll();
        }

        private static XPathDocument Xml(string xml)
        {
            return new XPathDocument(new StringReader(xml));
        }

        [TestMethod]
        public void Template_RunsItsFunctionsAndHonoursConfig()
        {
            TemplateELFLK flk = new TemplateELFLK();
            flk.Functions.Add(new ELFunction { ID = (int)ELFunctionsID.ELFunction_G20, TypeName = "ELFunctions.G20", FileName = "ELFunctions.dll" });
            flk.Functions.Add(new ELFunction { ID = (int)ELFunctionsID.EDT_035_003_00_0, TypeName = "ELFunctions.EDT_035_003_00_0", FileName = "ELFunctions.dll" });

            // A delivery place in {1} and a gross weight of 10 leave both functions with nothing
            // to report.
            Assert.AreEqual(0, flk.Exec(1, string.Format(Dt, "", "<DeliveryPlace>Алматы</DeliveryPlace>", "10")).Count);

            // Without a delivery place, G20 reports box 20 as a fatal error. A gross weight of 8
            // makes the box 35 check report goods 2 with its TNVED code. The asserts expect G20's
            // result first.
            var results = flk.Exec(1, string.Format(Dt, "", "", "8"));
            Assert.AreEqual(2, results.Count);
            Assert.AreEqual(Box.box_20, results[0].Box);
            Assert.AreEqual("G20", results[0].Code);
            Assert.AreEqual(ELCriticalLevel.FatalError, results[0].CriticalLevel);
            Assert.AreEqual(Box._35, results[1].Box);
            Assert.AreEqual(2, results[1].GoodyNum);
            Assert.AreEqual("0101210000", results[1].TNVED);
            Assert.AreEqual(ELFunctionsID.EDT_035_003_00_0, results[1].FunctionID);

            // With every local check disabled, the same failing document returns no results, so
            // the runner consults LocalFLKConfig before running a function.
            LocalFLKConfig.DisableAll();
            Assert.AreEqual(0, flk.Exec(1, string.Format(Dt, "", "", "8")).Count);
        }

        [TestMethod]
        public void Header_ProcedureDirection()
        {
            // Procedure ИМ passes, and Exec then returns null rather than an empty list. A blank
            // procedure gives one result for component g1_1.
            Assert.IsNull(EDT_001_001_00_0.Exec(Xml(string.Format(Dt, "<CustomsProcedure>ИМ</CustomsProcedure>", "", "10"))));
            ELFunctionResult result = EDT_001_001_00_0.Exec(Xml(string.Format(Dt, "<CustomsProcedure> </CustomsProcedure>", "", "10"))).Single();
            Assert.AreEqual(Box.box_01, result.Box);
            Assert.AreEqual("g1_1", result.Component);
            Assert.AreEqual("Не заполнена графа 1 часть 1 (направление перемещение)", result.Message);
        }

        [TestMethod]
        public void Kts_DTNumberAndMdp_Tnved()
        {
            // An empty DTNumber element counts as filled; only a missing element is reported.
            Assert.AreEqual(0, EKTS_DTNumber.Exec(Xml("<KTSout_CU><DTNumber/></KTSout_CU>")).Count);
            Assert.AreEqual(1, EKTS_DTNumber.Exec(Xml("<KTSout_CU></KTSout_CU>")).Count);

            // Goods 1 has six digits, goods 2 seven and goods 3 no code. Only goods 2 and 3 appear
            // in the expected errors, so a six-digit code is accepted.
            string carnet = "<CUTIR_Carnet><TIRShipment><TIRGoods><GoodsNumeric>1</GoodsNumeric><GoodsTNVEDCode>010121</GoodsTNVEDCode></TIRGoods>"
                + "<TIRGoods><GoodsNumeric>2</GoodsNumeric><GoodsTNVEDCode>0101210</GoodsTNVEDCode></TIRGoods>"
                + "<TIRGoods><GoodsNumeric>3</GoodsNumeric></TIRGoods></TIRShipment></CUTIR_Carnet>";
            var errors = ELFunctions.MDP.Tnved.Exec(Xml(carnet));
            CollectionAssert.AreEqual(new[] { "Товарная партия №1 товар №2: Не правильно заполнен код ТНВЭД", "Товарная партия №1 товар №3: Не заполнен код ТНВЭД" },
                errors.Select(e => e.Message).ToArray());
        }

        [TestMethod]
        public void G31_FractionalQuantityWithoutUnitIsReported()
        {
            // Quantity 12.5 with no unit element is expected to be reported against goods 1.
            string xml = "<ESADout_CU><ESADout_CUGoodsShipment><ESADout_CUGoods><GoodsNumeric>1</GoodsNumeric><GoodsGroupDescription><GoodsGroupInformation>"
                + "<GoodsGroupQuantity><GoodsQuantity>12.5</GoodsQuantity></GoodsGroupQuantity></GoodsGroupInformation></GoodsGroupDescription></ESADout_CUGoods></ESADout_CUGoodsShipment></ESADout_CU>";
            Assert.AreEqual(1, G31_units.Exec(Xml(xml)).Single().GoodyNum);
        }

        /// <summary>
        /// Supplies one deal character code and two TNVED codes. The second code has an end date
        /// that precedes the declaration's ExecutionDate.
        /// </summary>
        private class CatalogProvider : ILegacyDataProvider
        {
            public bool CanHandle(string table)
            {
                return table == "Tnved" || table == "DealCharacter";
            }

            public IEnumerable GetData(string table)
            {
                if (table == "DealCharacter")
                {
                    return new[] { new sprDealCharacterRec { Code = "010" } };
                }
                return new[]
                {
                    new sprTnvedRec { Code = "0101210000", BeginDate = new DateTime(2017, 1, 1) },
                    new sprTnvedRec { Code = "0101290000", BeginDate = new DateTime(2017, 1, 1), EndDate = new DateTime(2022, 1, 1) }
                };
            }
        }

        private static void LoadCatalogs()
        {
            // The provider is set before the dictionaries are created, so they read these tables.
            BaseDictSettings.DataProvider = new CatalogProvider();
            AppData.Dictionarys = new DictionaryList { new sprTnved(), new sprDealCharacter() };
        }

        [TestMethod]
        public void Catalogs_TnvedOnDeclarationDateAndDealCharacter()
        {
            // Справочники - окна WPF (BaseDictionary): под Mono их класс не загружается.
            if (Type.GetType("Mono.Runtime") != null)
            {
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            }
            LoadCatalogs();
            // {0} fills the deal nature code and {1} the second goods' TNVED code, while goods 1
            // always carries the code still in force.
            string xml = "<ESADout_CU><ExecutionDate>2024-05-01</ExecutionDate><ESADout_CUGoodsShipment>"
                + "<ESADout_CUMainContractTerms><DealNatureCode>{0}</DealNatureCode></ESADout_CUMainContractTerms>"
                + "<ESADout_CUGoods><GoodsNumeric>1</GoodsNumeric><GoodsTNVEDCode>0101210000</GoodsTNVEDCode></ESADout_CUGoods>"
                + "<ESADout_CUGoods><GoodsNumeric>2</GoodsNumeric><GoodsTNVEDCode>{1}</GoodsTNVEDCode></ESADout_CUGoods>"
                + "</ESADout_CUGoodsShipment></ESADout_CU>";

            // With both codes in force on the execution date, the check returns null.
            Assert.IsNull(EDT_033_003_00_0.Exec(Xml(string.Format(xml, "010", "0101210000"))));
            // The code whose validity ended before the execution date is reported for goods 2 in
            // box 50.
            ELFunctionResult result = EDT_033_003_00_0.Exec(Xml(string.Format(xml, "010", "0101290000"))).Single();
            Assert.AreEqual(2, result.GoodyNum);
            Assert.AreEqual("0101290000", result.TNVED);
            Assert.AreEqual(Box._50, result.Box);

            Assert.IsNull(G24Code.Exec(Xml(string.Format(xml, "010", "0101210000"))));
            // Deal nature 999 is not in the DealCharacter table, so G24Code reports box 25.
            Assert.AreEqual(Box.Box_25, G24Code.Exec(Xml(string.Format(xml, "999", "0101210000"))).Single().Box);
        }
    }
}
