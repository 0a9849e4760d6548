/*
 * Builds an inventory of the documents listed in box 44 across a declaration's goods and writes it
 * as a table to Word, to Excel or to both. GetRows filters the documents by code prefixes, merges
 * repeats and numbers the rows. WriteWord writes those rows under the shared Columns header into a
 * copy of the template or a new empty document, and WriteExcel writes them into a new workbook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Broker
{
    /// <summary>
    /// The inventory of the declaration's documents (the documents of box 44 of all goods, each
    /// once) written to Word (from the template Templates\notif.docx) and/or Excel.
    /// </summary>
    public static class PrintNotification
    {
        /// <summary>
        /// This header row is shared by the Word table and the Excel sheet, and every row from
        /// GetRows has six cells in this order.
        /// </summary>
        private static readonly string[] Columns = { "№ п/п", "Код вида документа", "Наименование документа", "Номер документа", "Дата документа", "Товары" };

        /// <summary>
        /// fileName: the file chosen by the user. With Word chosen it is the .docx and the Excel
        /// file (if chosen as well) goes beside it as .xlsx. mask: the document codes (or their
        /// beginnings) to list, separated by ';', ',' or blanks; empty lists every document.
        /// appPath is the program's folder the template lies in.
        /// </summary>
        public static void Print(BrokerDataClasses.GTD gtd, string templateFileName, string fileName, bool isWord, bool isExcel, string appPath, string mask)
        {
            List<string[]> rows = GetRows(gtd, mask);
            // The title falls back to GetNumID when the declaration's gA number is empty.
            string title = "Опись документов к декларации на товары " + (string.IsNullOrEmpty(gtd.gA.StringValue) ? gtd.GetNumID() : gtd.gA.StringValue);
            if (isWord)
                WriteWord(templateFileName, fileName, title, rows);
            // With both outputs, the Excel file takes the Word file's name with a .xlsx extension;
            // with Excel only, it is written to fileName itself.
            if (isExcel)
                WriteExcel(isWord ? Path.ChangeExtension(fileName, ".xlsx") : fileName, title, rows);
        }

        /// <summary>
        /// One row per distinct document (code, number, date) of box 44, in the order of the goods,
        /// with the numbers of the goods it belongs to.
        /// </summary>
        public static List<string[]> GetRows(BrokerDataClasses.GTD gtd, string mask)
        {
            // A null or blank mask gives no codes, which turns the filter off.
            string[] codes = (mask ?? string.Empty).Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var documents = new List<Tuple<G44_Data, List<int>>>();
            for (int i = 0; i < gtd.Goodys.Count; i++)
            {
                foreach (G44_Data doc in gtd.Goodys[i].g44.List)
                {
                    string code = doc.DocumentCode ?? string.Empty;
                    // Codes are matched as ordinal prefixes: the mask "01;09" keeps "0101" and
                    // "0902" but not "1001".
                    if (codes.Length > 0 && !codes.Any(c => code.StartsWith(c, StringComparison.Ordinal)))
                        continue;
                    // Documents with equal code, number and date are merged into one row, and each
                    // good's 1-based number is added to that row only once, so a document on goods
                    // 1 and 3 gives one row showing "1, 3".
                    var same = documents.FirstOrDefault(d => d.Item1.DocumentCode == doc.DocumentCode && d.Item1.DocumentNum == doc.DocumentNum && d.Item1.DocumentDate == doc.DocumentDate);
                    if (same == null)
                        documents.Add(Tuple.Create(doc, new List<int> { i + 1 }));
                    else if (!same.Item2.Contains(i + 1))
                        same.Item2.Add(i + 1);
                }
            }
            // Rows are numbered from 1 in the order their documents were first found, and a
            // DateTime.MinValue date prints as empty.
            return documents.Select((d, n) => new[]
            {
                (n + 1).ToString(),
                d.Item1.DocumentCode,
                d.Item1.DocumentName,
                d.Item1.DocumentNum,
                d.Item1.DocumentDate == DateTime.MinValue ? string.Empty : d.Item1.DocumentDate.ToString("dd.MM.yyyy"),
                string.Join(", ", d.Item2)
            }).ToList();
        }

        private static void WriteWord(string templateFileName, string fileName, string title, List<string[]> rows)
        {
            // An existing template is copied over fileName, overwriting it; without a template, a
            // new document with an empty body is created and opened below.
            if (File.Exists(templateFileName))
                File.Copy(templateFileName, fileName, true);
            else
            {
                using (WordprocessingDocument created = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
                {
                    created.AddMainDocumentPart().Document = new W.Document(new W.Body());
                }
            }
            using (WordprocessingDocument document = WordprocessingDocument.Open(fileName, true))
            {
                W.Body body = document.MainDocumentPart.Document.Body;
                // Border Size is given in eighths of a point, so 4 draws half-point single lines
                // around and between the cells.
                var table = new W.Table(new W.TableProperties(new W.TableBorders(
                    new W.TopBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 })));
                // The header becomes the table's first row, and null cells are written as empty
                // text.
                foreach (string[] row in new[] { Columns }.Concat(rows))
                    table.Append(new W.TableRow(row.Select(text => new W.TableCell(new W.Paragraph(new W.Run(new W.Text(text ?? string.Empty)))))));
                // The heading and table go before the body's last section properties, which must
                // stay at the end of the body; a body without section properties gets both
                // appended.
                OpenXmlElement last = body.Elements<W.SectionProperties>().LastOrDefault();
                var heading = new W.Paragraph(new W.Run(new W.RunProperties(new W.Bold()), new W.Text(title)));
                if (last != null)
                {
                    body.InsertBefore(heading, last);
                    body.InsertBefore(table, last);
                }
                else
                {
                    body.Append(heading);
                    body.Append(table);
                }
                document.MainDocumentPart.Document.Save();
            }
        }

        private static void WriteExcel(string fileName, string title, List<string[]> rows)
        {
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Опись");
                sheet.Cell(1, 1).Value = title;
                sheet.Cell(1, 1).Style.Font.Bold = true;
                // The title sits in A1, row 2 stays empty, the header goes in row 3 and data
                // starts on row 4.
                int r = 3;
                foreach (string[] row in new[] { Columns }.Concat(rows))
                {
                    for (int c = 0; c < row.Length; c++)
                        sheet.Cell(r, c + 1).Value = row[c] ?? string.Empty;
                    r++;
                }
                sheet.Row(3).Style.Font.Bold = true;
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }
    }
}
