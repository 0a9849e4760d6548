using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RepoLibrary;

namespace Tests
{
    /// <summary>
    /// The print templates shipped in the Reports folder beside the program. Reading a template
    /// (PrintTemplate.Load) and laying out its pages use WPF types, which Mono doesn't have, so the
    /// files' numbers and names are taken the way Report.Load takes them and their fields are read
    /// from the XML.
    /// </summary>
    [TestClass]
    public class BrokerPrintTests
    {
        /// <summary>The value fields (named texts) of the template's file.</summary>
        private static Dictionary<string, string> Fields(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            Assert.AreEqual("report", document.DocumentElement.Name, path);
            Assert.AreEqual("1", document.DocumentElement.GetAttribute("version"), path);
            return document.SelectNodes("/report/pages/page/text[@name]").Cast<XmlElement>()
                .ToDictionary(e => e.GetAttribute("name"), e => e.InnerText);
        }

        [TestMethod]
        public void EveryTemplateTheCodeAsksForIsShipped()
        {
            var files = Report.TemplateFiles(AppData.ReportFolder);
            foreach (var file in files)
                Fields(file.Path);

            // GetTemplate/AddTemplatePages: the declaration and its goods sheet, transit (main, goods,
            // continuation), DTS-1, the transport declaration, KTS, PGC.
            foreach (int id in new[] { 1, 2, 4, 5, 6, 7, 12, 15, 34 })
                Assert.AreEqual(1, files.Count(f => f.ID == id), "template " + id);
            // By name: ActDoc.Print's four forms, then AddNamedSheets of the other documents.
            foreach (string name in new[] { "Счет фактура", "Акт выполненных работ", "Приходно кассовый ордер", "Счет",
                "Отчет бухгалтеру", "Дополнительный информационный лист", "Информационный лист декларанта", "КТС", "ДТС-2" })
                Assert.IsTrue(files.Any(f => f.Name.IndexOf(name) != -1), name);
            Assert.AreEqual(files.Count, files.Select(f => f.ID).Distinct().Count());
        }

        [TestMethod]
        public void DeclarationValuesFillTemplateOne()
        {
            GTD gtd = new GTD { NumID = "DT-0417", g12 = 1520.5m };
            gtd.g15.Code = "DE";
            GTDGoody goody = gtd.Goodys[0];
            goody.g33 = "8471300000";
            goody.g45 = 1520.5m;
            goody.g41.CountValue = 12m;
            goody.g41.Name.Code = "796";
            goody.g42.Count = 760.25m;
            goody.g47.List.Add(new G47Item(goody.g47) { PaymentModeCode = "5010", TaxBase = 1000m, Rate = 16m, PaymentAmount = 160m, PaymentCode = "ИУ" });
            var file = Report.TemplateFiles(AppData.ReportFolder).Single(f => f.ID == DocumentPrint.DeclarationTemplateID);
            Dictionary<string, string> fields = Fields(file.Path);

            // As DocumentPrint.Declaration fills sheet 1: the header and the first goods item.
            foreach (KeyValuePair<string, object> value in DocumentPrint.Header(gtd).Concat(DocumentPrint.Goods(goody)))
            {
                Assert.IsTrue(fields.ContainsKey(value.Key), value.Key);
                string text = DocumentPrint.Text(value.Value);
                if (text.Length > 0)
                    fields[value.Key] = text;
            }

            Assert.AreEqual("DT-0417", fields["numID"]);
            Assert.AreEqual("1520.5", fields["g12"]);
            Assert.AreEqual("DE", fields["g15"]);
            Assert.AreEqual("8471300000", fields["g33"]);
            Assert.AreEqual("1520.5", fields["g45"]);
            Assert.AreEqual("1", fields["g32"]);
            Assert.AreEqual("12 796", fields["g41"]);
            Assert.AreEqual("760.25", fields["g42"]);
            Assert.AreEqual("5010 1000 16 160 ИУ", fields["g47"]);
        }
    }
}
