using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using BrokerDataClasses;
using BrokerDataClasses.Excel;
using ClosedXML.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerH9Tests
    {
        [TestMethod]
        public void ExcelImportLoadsMappedRowsAndReportsBadCells()
        {
            string file = Path.Combine(Path.GetTempPath(), "h9-import.xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("1");
                sheet.Cell("A1").Value = "Номер";
                sheet.Cell("A2").Value = "N-1";
                sheet.Cell("B2").Value = new DateTime(2024, 2, 1);
                sheet.Cell("C2").Value = "12,345";
                sheet.Cell("A4").Value = "N-2";
                sheet.Cell("B4").Value = "не дата";
                book.SaveAs(file);
            }
            var good = new GTDGoody();
            var list = new BindingList<DocG40>();
            string error = null;
            bool truncated = false;
            var import = new ExcelImport();
            try
            {
                import.Open(file);
                Assert.AreEqual(4, import.GetFirst15().Count);
                var fields = new List<FieldData>
                {
                    new FieldData { ExcelCol = "A", FieldName = "DocNumber" },
                    new FieldData { ExcelCol = "B", FieldName = "DocDate" },
                    new FieldData { ExcelCol = "C", FieldName = "CustomsCost" },
                    new FieldData { ExcelCol = "D", FieldName = "" }
                };
                import.LoadData(fields, list, 2, 0, good, ref error, ref truncated, false);
            }
            finally
            {
                import.Close();
                File.Delete(file);
            }

            // Row 3 is empty and skipped; row 4 has a date that does not parse and is left out.
            Assert.AreEqual(1, list.Count);
            Assert.AreEqual("N-1", list[0].DocNumber);
            Assert.AreEqual(new DateTime(2024, 2, 1), list[0].DocDate);
            Assert.AreEqual(12.345m, list[0].CustomsCost);
            Assert.AreSame(good, list[0].MainObject);
            StringAssert.StartsWith(error, "Строка 4, столбец B");
            CollectionAssert.Contains(ExcelImport.GetPropertyToLoad(typeof(DocG40)).ConvertAll(p => p.Property), "CurUSD");
        }
    }
}
