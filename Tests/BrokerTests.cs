/*
 * Checks the Excel import path against a small workbook built fresh for each test. It covers
 * previewing a sheet, mapping its columns to typed parameters, and the errors for cells that don't
 * convert, failed rules and unmet required rules. It also checks how Russian-formatted cell text
 * converts and when FileItem counts as equal. Parameters gives each test the same four parameters:
 * one with a validation rule, and one with a default and no column. ImportFromExcelProvider.Import
 * returns the parsed data, or null with the messages in errors when anything fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker;
using Broker.Excel.Models;
using Broker.Excel.Services;
using ClosedXML.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerTests
    {
        private string _file;

        /// <summary>
        /// Row 1 holds headers; rows 2-4 hold a quantity, a code and a date; row 5 is empty; row 6
        /// holds a bad quantity and an overlong code.
        /// </summary>
        [TestInitialize]
        public void MakeWorkbook()
        {
            // A unique temporary file for each test, removed in DeleteWorkbook.
            _file = Path.Combine(Path.GetTempPath(), "broker-import-" + Guid.NewGuid() + ".xlsx");
            using var workbook = new XLWorkbook();
            var sheet = workbook.AddWorksheet("Лист1");
            sheet.Cell(1, 1).Value = "Количество";
            sheet.Cell(1, 2).Value = "Код";
            sheet.Cell(1, 3).Value = "Дата";
            // Quantities come in different forms: text with a comma decimal, a plain number, and
            // text with space-grouped thousands and a point decimal; all are expected to read as
            // doubles.
            sheet.Cell(2, 1).Value = "12,5";
            sheet.Cell(2, 2).Value = "AB";
            sheet.Cell(2, 3).Value = new DateTime(2024, 2, 1);
            sheet.Cell(3, 1).Value = 3;
            sheet.Cell(3, 2).Value = "CD";
            sheet.Cell(4, 1).Value = "1 234.75";
            // Row 6 fails twice: abc is not a number, and XYZ breaks the two-character rule on
            // code.
            sheet.Cell(6, 1).Value = "abc";
            sheet.Cell(6, 2).Value = "XYZ";
            workbook.SaveAs(_file);
        }

        [TestCleanup]
        public void DeleteWorkbook()
        {
            File.Delete(_file);
        }

        private static ExcelImportParametersBuilder Parameters()
        {
            // The rule on code checks the cell's string length. No test maps a column to count, so
            // its 7 is what every row gets.
            return ExcelImportParametersBuilder.Init()
                .AddParameter<double>("qty", "Количество")
                .AddParameter<string>("code", "Код", value => new ValidationResult
                {
                    IsSuccess = value.Length <= 2,
                    ErrorMessage = "Код " + value + " длиннее 2 символов"
                })
                .AddParameter<DateTime?>("date", "Дата")
                .AddParameter<int>("count", "Число", 7);
        }

        [TestMethod]
        public void ExcelImport_ReadsMappedColumnsIntoTheModels()
        {
            var service = new ImportFromExcelService();
            // The preview returns six rows although 15 are asked for, since the sheet uses six.
            // Columns are named by Excel letters, and the header row comes back as data.
            var preview = service.ImportPreviewDataTableFromExcelFile(_file, 15, 3);
            CollectionAssert.AreEqual(new[] { "A", "B", "C" }, preview.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.AreEqual(6, preview.Rows.Count);
            Assert.AreEqual("Количество", preview.Rows[0][0]);

            // Maps parameter names to 1-based column numbers; count stays unmapped.
            var map = new Dictionary<string, int> { ["qty"] = 1, ["code"] = 2, ["date"] = 3 };
            // Rows 2 to 5 give three entries for each parameter: the empty row 5 yields none. The
            // empty code cell in row 4 and the empty date cells in rows 3 and 4 come back as null.
            var data = ImportFromExcelProvider.Import(service, _file, Parameters(), map, 2, 5, out var errors);

            Assert.AreEqual(0, errors.Count, string.Join("\n", errors));
            CollectionAssert.AreEqual(new[] { 12.5, 3, 1234.75 }, data.GetDataForParameter<double>("qty").ToArray());
            CollectionAssert.AreEqual(new[] { "AB", "CD", null }, data.GetDataForParameter<string>("code").ToArray());
            CollectionAssert.AreEqual(new DateTime?[] { new DateTime(2024, 2, 1), null, null }, data.GetDataForParameter<DateTime?>("date").ToArray());
            // A parameter without a column is filled with its default for every row read.
            CollectionAssert.AreEqual(new[] { 7, 7, 7 }, data.GetDataForParameter<int>("count").ToArray());
        }

        [TestMethod]
        public void ExcelImport_RefusesBadValuesAndUnmetRules()
        {
            var service = new ImportFromExcelService();
            var map = new Dictionary<string, int> { ["qty"] = 1, ["code"] = 2 };

            // endRow below startRow reads to the last used row, so row 6 is reached.
            Assert.IsNull(ImportFromExcelProvider.Import(service, _file, Parameters(), map, 2, 0, out var errors));
            CollectionAssert.AreEqual(new[]
            {
                "Тип данных ячейки в строке 6: abc не подходит для импорта в параметр Количество",
                "Код XYZ длиннее 2 символов"
            }, errors);

            // The required rule makes qty need date. With date unmapped and rows 2 to 4 holding
            // only good values, that rule is the one error.
            var required = Parameters().AddRequiredRule("qty", "date", null);
            Assert.IsNull(ImportFromExcelProvider.Import(service, _file, required, map, 2, 4, out errors));
            CollectionAssert.AreEqual(new[] { "Параметр qty требует выбора date" }, errors);
        }

        [TestMethod]
        public void ImportTypeConverter_ParsesRussianCellText()
        {
            var converter = new ImportTypeConverter();
            var parameters = ExcelImportParametersBuilder.Init()
                .AddParameter<decimal>("d").AddParameter<bool?>("b").AddParameter<int>("i", -1).AddParameter<float>("f");

            // The point groups thousands and the comma marks the decimal, so 1.234,5 becomes
            // 1234.5.
            Assert.IsTrue(converter.TryConvertByType("1.234,5", parameters.IncludeParameters["d"], out decimal d));
            Assert.AreEqual(1234.5m, d);
            // Да with spaces around it converts to true; text that is not a yes or no word fails.
            Assert.IsTrue(converter.TryConvertByType(" Да ", parameters.IncludeParameters["b"], out bool? b));
            Assert.AreEqual(true, b);
            Assert.IsFalse(converter.TryConvertByType("может быть", parameters.IncludeParameters["b"], out b));
            // A fractional string fails for int, and the out value is the parameter's default of
            // -1.
            Assert.IsFalse(converter.TryConvertByType("2,5", parameters.IncludeParameters["i"], out int i));
            Assert.AreEqual(-1, i);
            // A float parameter throws InvalidCastException instead of returning false.
            Assert.ThrowsException<InvalidCastException>(() => converter.TryConvertByType("1", parameters.IncludeParameters["f"], out float _));
        }

        [TestMethod]
        public void FileItem_ComparesByFullPath()
        {
            var item = new FileItem { FileInfo = new FileInfo(_file) };
            // Equals compares the two items it is given: the same full path is equal, a missing
            // FileInfo on one side is not, and two items without a FileInfo are equal.
            Assert.IsTrue(item.Equals(item, new FileItem { FileInfo = new FileInfo(_file) }));
            Assert.IsFalse(item.Equals(item, new FileItem()));
            Assert.IsTrue(item.Equals(new FileItem(), new FileItem()));
        }
    }
}
