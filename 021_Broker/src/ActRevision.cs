/*
 * Builds a goods revision act as an Excel workbook from a declaration. The constructor keeps the
 * declaration and the chosen goods numbers, and Goods filters the declaration's goods down to
 * those numbers. GetRows turns each chosen item into a row for one of two column sets. GetReport
 * and GetReportMPO hand a title, the matching header and the rows to Save. Save asks for a file,
 * writes one sheet, saves it and starts the file; cancelling the dialog writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BrokerDataClasses;
using ClosedXML.Excel;

namespace Broker
{
    /// <summary>
    /// The act of the goods' revision: the chosen goods of the declaration (by GoodyNum) written to
    /// an Excel act the user saves; GetReportMPO writes the act for international postal items.
    /// </summary>
    public class ActRevision
    {
        /// <summary>
        /// Seven headers whose order matches the seven values GetRows(false) builds per goods item;
        /// Save writes headers and values separately, so both must change together.
        /// </summary>
        private static readonly string[] Columns = { "№ товара", "Код ТН ВЭД", "Описание товара", "Количество", "Вес брутто, кг", "Вес нетто, кг", "Таможенная стоимость" };

        /// <summary>
        /// Seven headers matching the seven values of GetRows(true), kept in step with that row the
        /// same way.
        /// </summary>
        private static readonly string[] ColumnsMPO = { "№ товара", "Описание товара", "Страна происхождения", "Количество", "Вес брутто, кг", "Стоимость", "Валюта" };

        private readonly BrokerDataClasses.GTD fGtd;
        private readonly List<int> fGoodyNums;

        public ActRevision(BrokerDataClasses.GTD gtd, List<int> goodyNums)
        {
            fGtd = gtd;
            fGoodyNums = goodyNums;
        }

        /// <summary>
        /// The chosen goods in the declaration's order.
        /// </summary>
        public List<GTDGoody> Goods
        {
            // Re-evaluated on every access; goods keep the declaration's order, not the order of
            // fGoodyNums, numbers absent from the declaration are ignored, and an empty list gives
            // no rows.
            get { return fGtd.Goodys.Where(g => fGoodyNums.Contains(g.GoodyNum)).ToList(); }
        }

        /// <summary>
        /// The rows of the act: with mpo the postal items' columns (ColumnsMPO), else Columns.
        /// </summary>
        public List<object[]> GetRows(bool mpo)
        {
            // In the postal row the currency is taken from the declaration's box 22, so it is the
            // same for every row.
            return Goods.Select(g => mpo
                ? new object[] { g.GoodyNum, g.g31.GoodsGroupDescription.StringValue, g.g34.Code, g.g41.CountValue_el, g.g35, g.g42.Count, fGtd.g22.Currency.Code }
                : new object[] { g.GoodyNum, g.g33, g.g31.GoodsGroupDescription.StringValue, g.g41.CountValue_el, g.g35, g.g38, g.g45 }).ToList();
        }

        public void GetReport()
        {
            Save("Акт ревизии товаров", Columns, GetRows(false));
        }

        public void GetReportMPO()
        {
            Save("Акт ревизии международных почтовых отправлений", ColumnsMPO, GetRows(true));
        }

        private void Save(string title, string[] columns, List<object[]> rows)
        {
            // The default name is ACT_ followed by a 14-digit local timestamp, year through
            // seconds.
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "*.xlsx|*.xlsx",
                FileName = string.Format("ACT_{0}", DateTime.Now.ToString("yyyyMMddHHmmss")),
                Title = title
            };
            // ShowDialog returns a nullable bool; both null and false leave without writing.
            if (dialog.ShowDialog() != true)
                return;
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Акт");
                // Falls back to GetNumID when the box A string is null or empty.
                sheet.Cell(1, 1).Value = title + " к декларации " + (string.IsNullOrEmpty(fGtd.gA.StringValue) ? fGtd.GetNumID() : fGtd.gA.StringValue);
                sheet.Cell(1, 1).Style.Font.Bold = true;
                // Headers go on sheet row 3, leaving row 2 empty.
                for (int c = 0; c < columns.Length; c++)
                    sheet.Cell(3, c + 1).Value = columns[c];
                sheet.Row(3).Style.Font.Bold = true;
                // Row r goes to sheet row r+4 and value c to column c+1, so the first goods item
                // starts at A4.
                for (int r = 0; r < rows.Count; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        sheet.Cell(r + 4, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
                workbook.SaveAs(dialog.FileName);
            }
            // Runs only after the using block has saved and disposed the workbook.
            Process.Start(dialog.FileName);
        }
    }
}
