/*
 * Writes a declaration into an electronic copy through the shipped XML template, runs local format
 * checks on that copy, and reads it back into a declaration. Declaration builds the sample data
 * and Copy serializes it, failing the test on any save error. Each test then does one of four
 * things with the copy: inspects it by XPath, passes its OuterXml to ELFLK.Exec, loads it with
 * ElDocLoad, or imports it with GTDService.ImportElCopy. ShippedTemplate finds the template by
 * walking up from the run directory. LocalFLKConfig.EnableAll and the template path from AppData
 * are process-wide settings that these tests change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using BrokerDataClasses.Service;

namespace Tests
{
    /// <summary>
    /// Электронная копия ДТ по шаблону, что лежит в папке Templates репозитория (её сборка кладёт рядом с программой):
    /// запись (ElDocSave), проверки 027 на копии, чтение копии обратно (ElDocLoad).
    /// </summary>
    [TestClass]
    public class BrokerElCopyTests
    {
        /// <summary>
        /// Every step matches by local-name(), so the path finds the goods elements whatever
        /// namespace the template gives the copy.
        /// </summary>
        private const string Goods = "/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUGoods']";

        /// <summary>
        /// Шаблон с заданными функциями (в программе их связи лежат в таблице ELTemplateFunctions).
        /// </summary>
        private class TemplateELFLK : ELFLK
        {
            public List<ELFunction> Functions = new List<ELFunction>();

            /// <summary>
            /// Ignores templateID and returns Functions, so Exec runs exactly the checks the test
            /// has put in that list.
            /// </summary>
            protected override List<ELFunction> GetTemplateFunctions(int templateID)
            {
                return Functions;
            }
        }

        /// <summary>
        /// Walks up from the test run's base directory through each parent. It returns
        /// Templates/name from the first directory that also holds the solution file, so a
        /// Templates folder without the solution beside it is passed over. Once the root has been
        /// passed and dir becomes null, it throws FileNotFoundException with the bare name.
        /// </summary>
        internal static string ShippedTemplate(string name)
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "Templates", name);
                if (File.Exists(path) && File.Exists(Path.Combine(dir.FullName, "Enterprise.sln")))
                    return path;
            }
            throw new FileNotFoundException(name);
        }

        private static GTD Declaration()
        {
            var gtd = new GTD { NumID = "DT-34" };
            gtd.Regime.RegimeCode = "40";
            gtd.g24.Code = "010";
            // Clear drops whatever goods the new GTD already holds, so the copy has exactly the
            // two items below, with GoodsNumeric 1 and 2.
            gtd.Goodys.Clear();
            gtd.Goodys.Add(new GTDGoody(gtd) { GoodyNum = 1, g33 = "8703231981", g35 = 1500m, g38 = 1400m });
            gtd.Goodys.Add(new GTDGoody(gtd) { GoodyNum = 2, g33 = "8471300000", g35 = 12.5m, g38 = 10m });
            // Only goods 2 gets a payment line, which lets the tests check that goods 1 has none.
            gtd.Goodys[1].g47.List.Add(new G47Item(gtd.Goodys[1]) { PaymentModeCode = "2010", PaymentAmount = 1234.56m });
            return gtd;
        }

        private static XmlDocument Copy(GTD gtd)
        {
            var save = new ElDocSave { XMLTemplate = ShippedTemplate("dttesadout.xml") };
            XmlDocument copy = save.CreateDocument(new List<SaveObject> { gtd }, false);
            // Checking ErrorCount here makes every test that uses Copy fail at the save, with the
            // collected error text as its message, rather than later on a missing element.
            Assert.AreEqual(0, save.ErrorCount, save.GetErorrList());
            return copy;
        }

        private static string Value(XPathNavigator item, string name)
        {
            // Returns null when no child of that name exists, which lets a test assert that an
            // element is absent. The name goes into the XPath as it is, so it must be a plain
            // element name with no quotes.
            return item.SelectSingleNode("./*[local-name()='" + name + "']")?.Value;
        }

        [TestMethod]
        public void ShippedTemplate_WritesTheValuesWhere027ReadsThem()
        {
            // The copy is parsed again from its text into a read-only XPathDocument, so the
            // navigation sees exactly what was serialized.
            XPathNavigator copy = new XPathDocument(new StringReader(Copy(Declaration()).OuterXml)).CreateNavigator();

            Assert.AreEqual("010", copy.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='ESADout_CUGoodsShipment']/*[local-name()='ESADout_CUMainContractTerms']/*[local-name()='DealNatureCode']").Value);
            Assert.AreEqual("40", copy.SelectSingleNode("/*[local-name()='ESADout_CU']/*[local-name()='CustomsModeCode']").Value);
            XPathNavigator[] goods = copy.Select(Goods).Cast<XPathNavigator>().Select(n => n.Clone()).ToArray();
            Assert.AreEqual(2, goods.Length);
            CollectionAssert.AreEqual(new[] { "1", "2" }, goods.Select(g => Value(g, "GoodsNumeric")).ToArray());
            CollectionAssert.AreEqual(new[] { "8703231981", "8471300000" }, goods.Select(g => Value(g, "GoodsTNVEDCode")).ToArray());
            // The box 35 value of 12.5m for goods 2 is written with a point as the decimal
            // separator, as is 1234.56 below.
            Assert.AreEqual("12.5", Value(goods[1], "GrossWeightQuantity"));
            XPathNavigator payment = goods[1].SelectSingleNode("./*[local-name()='ESADout_CUCustomsPaymentCalculation']");
            Assert.AreEqual("2010", Value(payment, "PaymentModeCode"));
            Assert.AreEqual("1234.56", Value(payment, "PaymentAmount"));
            // Goods 1 has no payment line, and the template writes no empty payment element for
            // it.
            Assert.IsNull(goods[0].SelectSingleNode("./*[local-name()='ESADout_CUCustomsPaymentCalculation']"));
        }

        /// <summary>
        /// 027's checks, run as the program runs them, pass on the copy of a sound declaration and find the goods item
        /// of a broken one: box 35 below box 38, a container number missing.
        /// </summary>
        [TestMethod]
        public void Checks_PassOnTheCopyAndFindTheGoodsOfABrokenOne()
        {
            var flk = new TemplateELFLK();
            flk.Functions.Add(new ELFunction { ID = (int)ELFunctionsID.EDT_035_003_00_0, TypeName = "ELFunctions.EDT_035_003_00_0", FileName = "ELFunctions.dll" });
            flk.Functions.Add(new ELFunction { ID = (int)ELFunctionsID.Id_31_003, TypeName = "ELFunctions.G313", FileName = "ELFunctions.dll" });
            LocalFLKConfig.EnableAll();
            GTD gtd = Declaration();
            GTDGoody goody = gtd.Goodys[1];
            // A quantity of 2 with two numbers keeps the container check quiet on the sound copy;
            // removing one number later makes the count and the numbers disagree.
            goody.g31.Containers.ContainerQuantity = 2;
            goody.g31.Containers.ContainerInfo.Add(new ContainerInfo(goody) { ContainerNumber = "MSCU1234567" });
            goody.g31.Containers.ContainerInfo.Add(new ContainerInfo(goody) { ContainerNumber = "MSCU7654321" });
            XmlDocument copy = Copy(gtd);
            // No findings on the unaltered copy shows that every finding below comes from the two
            // edits.
            Assert.AreEqual(0, flk.Exec((int)ELTemplateID.GTD, copy.OuterXml).Count);

            // Index 1 is the net weight of goods 2. Setting it to 20 puts it above that item's
            // gross weight of 12.5, the box 35 below box 38 case.
            copy.SelectNodes("//*[local-name()='NetWeightQuantity']")[1].InnerText = "20";
            // The second container number is removed, leaving goods 2 with one number while its
            // quantity stays 2.
            XmlNode number = copy.SelectNodes("//*[local-name()='ContainerNumber']")[1];
            number.ParentNode.RemoveChild(number);
            var results = flk.Exec((int)ELTemplateID.GTD, copy.OuterXml);
            // AreEquivalent ignores order but not count, so exactly one finding from each of the
            // two checks must come back.
            CollectionAssert.AreEquivalent(new[] { ELFunctionsID.EDT_035_003_00_0, ELFunctionsID.Id_31_003 }, results.Select(r => r.FunctionID).ToArray());
            Assert.IsTrue(results.All(r => r.GoodyNum == 2), string.Join("; ", results.Select(r => r.Message)));
            // The weight finding carries the commodity code of the goods item it was found on,
            // here goods 2.
            Assert.AreEqual("8471300000", results.Single(r => r.FunctionID == ELFunctionsID.EDT_035_003_00_0).TNVED);
        }

        [TestMethod]
        public void ElDocLoad_ReadsTheCopyBack()
        {
            XmlDocument copy = Copy(Declaration());
            // The target is built with null arguments and IsDataLoading on, then emptied, so goods
            // numbered 1 and 2 afterwards can only have come from the copy.
            var gtd = new GTD(null, null) { IsDataLoading = true };
            gtd.Goodys.Clear();
            var load = new ElDocLoad { XMLTemplate = ShippedTemplate("dttesadout.xml") };
            // The same template that wrote the copy is used to read it, so each element maps back
            // to the property it was written from.
            load.Load(copy.DocumentElement, gtd);

            Assert.AreEqual(0, load.Errors.Count, string.Join("; ", load.Errors.Select(e => e.Title + ": " + e.Details)));
            Assert.AreEqual("DT-34", gtd.NumID);
            Assert.AreEqual("40", gtd.Regime.RegimeCode);
            Assert.AreEqual("010", gtd.g24.Code);
            CollectionAssert.AreEqual(new[] { 1, 2 }, gtd.Goodys.Select(g => g.GoodyNum).ToArray());
            // Box 35 and box 38 come back as the decimals saved: 12.5 and 10.
            Assert.AreEqual(12.5m, gtd.Goodys[1].g35);
            Assert.AreEqual(10m, gtd.Goodys[1].g38);
            G47Item payment = gtd.Goodys[1].g47.List.Single();
            Assert.AreEqual("2010", payment.PaymentModeCode);
            Assert.AreEqual(1234.56m, payment.PaymentAmount);
        }

        /// <summary>
        /// A minimal template in which each element's Property attribute binds it to a declaration
        /// property. Properties that start with a dot sit inside a repeating element and name
        /// members of its item: g33 and g38 of a goods item, DocumentCode and DocumentNum of a g44
        /// entry. The minOccurs="0" elements are optional.
        /// </summary>
        private const string Template =
            "<ESADout_CU xmlns=\"urn:test\"><DocumentNumber Property=\"NumID\" minOccurs=\"0\"/>" +
            "<ESADout_CUGoods Property=\"Goodys\"><GoodsTNVEDCode Property=\".g33\"/><NetWeightQuantity Property=\".g38\"/>" +
            "<ESADout_CUPresentedDocument Property=\".g44.List\" minOccurs=\"0\"><PrDocumentModeCode Property=\".DocumentCode\"/>" +
            "<PrDocumentNumber Property=\".DocumentNum\"/></ESADout_CUPresentedDocument></ESADout_CUGoods></ESADout_CU>";

        private static string TempFile(string name, string text)
        {
            // A GUID without dashes in front of the given name keeps each file unique while
            // keeping the requested extension at the end.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            File.WriteAllText(path, text);
            return path;
        }

        [TestMethod]
        public void ImportElCopy_ReadsBackTheCopyWrittenByTheSameTemplate()
        {
            // The settings path may use backslashes; replacing them with the platform separator
            // lets the directory be created and the file be written on any OS. Writing Template
            // there makes ImportElCopy read with the same template that writes the copy below.
            string template = AppData.Properties.TransitionPeriodProperty.GetPathDT().Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(template));
            File.WriteAllText(template, Template);
            var source = new GTD { NumID = "DT-7" };
            source.Goodys.Clear();
            source.Goodys.Add(new GTDGoody(source) { g33 = "8703231981", g38 = 12.5m });
            source.Goodys.Add(new GTDGoody(source) { g33 = "8471300000", g38 = 3m });
            source.Goodys[1].g44.List.Add(new G44_Data(source.Goodys[1]) { DocumentCode = "03011", DocumentNum = "K-1" });
            XmlDocument copy = new ElDocSave { XMLTemplate = template }.CreateDocument(new List<SaveObject> { source }, false);

            var gtd = new GTD(null, null) { IsDataLoading = true };
            // The fresh declaration gets its defaults before the import, as a new declaration
            // would.
            gtd.LoadDefaultsGTD();
            ImportElCopyResult result = GTDService.ImportElCopy(copy, gtd, DtResolution.V1);

            Assert.AreEqual(0, result.Errors.Count, string.Join("; ", result.Errors.Select(e => e.Details)));
            Assert.AreEqual("DT-7", gtd.NumID);
            CollectionAssert.AreEqual(new[] { "8703231981", "8471300000" }, gtd.Goodys.Select(g => g.g33).ToArray());
            Assert.AreEqual(12.5m, gtd.Goodys[0].g38);
            Assert.AreEqual("K-1", gtd.Goodys[1].g44.List.Single().DocumentNum);
            // Imported goods are attached to the declaration they were loaded into, not to the
            // source.
            Assert.AreSame(gtd, gtd.Goodys[1].MainObject);
            Assert.IsFalse(gtd.isThisImportFromGTM);
        }

        [TestMethod]
        public void IsDTElCopy_TellsCopyWrappedCopyCollectionAndOtherFiles()
        {
            const string copy = "<ESADout_CU xmlns=\"urn:x\"><A/></ESADout_CU>";
            // Return codes as traced: 1 for a copy at the root, 2 for a copy wrapped in an
            // envelope Body, 3 for a file holding several copies under another root, and -1 both
            // for other XML and for text that is not XML.
            Assert.AreEqual(1, GTDService.IsDTElCopy(TempFile(".xml", copy)));
            Assert.AreEqual(2, GTDService.IsDTElCopy(TempFile(".xml", "<Envelope><Body>" + copy + "</Body></Envelope>")));
            Assert.AreEqual(3, GTDService.IsDTElCopy(TempFile(".dat", "<Set>" + copy + copy + "</Set>")));
            Assert.AreEqual(-1, GTDService.IsDTElCopy(TempFile(".xml", "<Root><Other/></Root>")));
            Assert.AreEqual(-1, GTDService.IsDTElCopy(TempFile(".xml", "not xml")));
        }

        /// <summary>
        /// A party's RKOrganizationFeatures (its Kazakh numbers) is written only when it holds a value: the BIN check
        /// skips a foreign consignor with none and reports a consignee whose BIN is short.
        /// </summary>
        [TestMethod]
        public void CheckKazBin_SkipsAPartyWithoutNumbersAndReportsAShortOne()
        {
            var flk = new TemplateELFLK();
            flk.Functions.Add(new ELFunction { ID = (int)ELFunctionsID.kazBIN_g2_g8_g9_g14, TypeName = "ELFunctions.kazBIN_g2_g8_g9_g14", FileName = "ELFunctions.dll" });
            LocalFLKConfig.EnableAll();
            GTD gtd = Declaration();
            // The consignor gets only a name, so it has no numbers for the BIN check to test.
            gtd.g2.OrganizationName = "Foreign Ltd";
            gtd.g8.OrganizationName = "ТОО Получатель";
            // A five-digit BIN, which the check reports as too short.
            gtd.g8.BIN = "12345";

            // Single fails if the check returns anything besides the consignee finding, for
            // example a finding about the consignor.
            ELFunctionResult result = flk.Exec((int)ELTemplateID.GTD, Copy(gtd).OuterXml).Single();
            Assert.AreEqual(Box.Box8, result.Box);
        }
    }
}
