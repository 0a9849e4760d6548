/*
 * Builds an A4 portrait RTF form that lists the supporting documents of a transit declaration,
 * then writes it to a file. The one static method builds the page top to bottom in a fixed order.
 * First comes a caption and bold title, then a numbered grid with one row per entry in each goods
 * item's g44.List. Last come acknowledgement text and signature blocks for the carrier, the
 * declarant and the customs officer. Data values are printed only when the matching
 * TDProperty.opisPrnt flag is true; otherwise those cells get empty text or no text. Nothing
 * reaches disk until the final save call, after every table is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.Transit;


namespace Transit
{
    /// <summary>
    /// Has no fields, so calls share no state through this class; each call to PrintOpis creates
    /// its own document, font and tables.
    /// </summary>
    static class PrintRtf
    {
        /// <summary>
        /// Renders fData into a new RTF document and saves it under fileName. Cell formatting is
        /// written out in full for each cell, with no helper. A change to one column's style, width
        /// or borders must therefore be repeated in every row block and in the loop body below.
        /// </summary>
        public static void PrintOpis(TD fData, string fileName)
        {
            // Checks fData before any document object exists, since the header number, the
            // document rows and the footer names all read members of fData.
            if (fData == null)
                throw new ArgumentNullException("fData", "fData is null.");
            // A null or empty path raises a plain Exception with a Russian message. A path made
            // only of spaces passes this check and is first used by doc.save at the very end,
            // after all the layout work.
            if (string.IsNullOrEmpty(fileName))
                throw new Exception("Не задан путь fileName.");
            
            // A single document holds every table. A4 portrait is fixed here, so the widths chosen
            // for the tables below assume this page size together with the side margins set next.
            DW.RtfWriter.RtfDocument doc = new DW.RtfWriter.RtfDocument(DW.RtfWriter.PaperSize.A4, DW.RtfWriter.PaperOrientation.Portait, DW.RtfWriter.Lcid.English);
            // Left and right page margins are set to the same value, keeping the page content
            // horizontally symmetric.
            doc.Margins[DW.RtfWriter.Direction.Left] = 55;
            doc.Margins[DW.RtfWriter.Direction.Right] = 55;
            // This one font descriptor is assigned to every paragraph in the method. Switching the
            // typeface means changing only this name; sizes and bold styles are set separately on
            // each paragraph.
            DW.RtfWriter.FontDescriptor fontTimes = doc.createFont("Times New Roman");
            
            // Header table of 13 rows by 2 columns. Column 1 of rows 0 to 8 holds the nine caption
            // lines. Column 0 of rows 9 and 10 holds the bold title. Row 10 column 1 holds the
            // declaration number, and row 11 holds underlines and a small note. Each caption line
            // sits in its own row, so the line breaks are fixed by the code, not by text wrapping.
            DW.RtfWriter.RtfTable table = doc.addTable(13, 2);
            // Bottom margin on the header table separates it from the document grid that follows.
            table.Margins[DW.RtfWriter.Direction.Bottom] = 20;
            // Each caption cell repeats one pattern: centred both ways, one paragraph with left
            // margin 25, fontTimes at size 14. Column 0 of these rows gets no paragraph, so the
            // caption stays in the right half of the page.
            table.cell(0, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(0, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            DW.RtfWriter.RtfParagraph par = table.cell(0, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "Приложение № 1";
            table.cell(1, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(1, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            // Reassigns par to a new paragraph in the next row. The earlier paragraph keeps the
            // text and format already set on it.
            par = table.cell(1, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "к Порядку совершения";
            table.cell(2, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(2, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(2, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "таможенными органами";
            table.cell(3, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(3, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(3, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "таможенных операций,";
            table.cell(4, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(4, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(4, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "связанных с подачей,";
            table.cell(5, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(5, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(5, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "регистрацией транзитной";
            table.cell(6, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(6, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(6, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "декларации и завершением";
            table.cell(7, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(7, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(7, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "таможенной процедуры";
            table.cell(8, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(8, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(8, 1).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Left] = 25;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 14;
            par.Text = "таможенного транзита";
            // The title moves to column 0 at size 13 bold. Only this first title paragraph has a
            // top margin, which opens a gap between the caption above and the title.
            table.cell(9, 0).Alignment = DW.RtfWriter.Align.Center;
            table.cell(9, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(9, 0).addParagraph();
            par.Margins[DW.RtfWriter.Direction.Top] = 35;
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 13;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            par.Text = "Опись документов, составляющих";
            // Second title line, in the same size and bold style but without the top margin, so it
            // sits directly under the first.
            table.cell(10, 0).Alignment = DW.RtfWriter.Align.Center;
            table.cell(10, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = table.cell(10, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 13;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            par.Text = "транзитную декларацию";
            // The cell beside the second title line gets a bottom border, so the number prints on
            // an underline.
            table.cell(10, 1).Alignment = DW.RtfWriter.Align.Center;
            table.cell(10, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            table.cell(10, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            par = table.cell(10, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 13;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            // The number after "№ " is fData.gA.StringValue only when TDProperty.opisPrnt2 is
            // true. Otherwise the cell shows just "№ " above its bottom border.
            par.Text = "№ " + (TDProperty.opisPrnt2 ? fData.gA.StringValue : "");
            // Row 11 column 0 has no paragraph, only a bottom border, so it prints as an empty
            // underline beside the note in column 1.
            table.cell(11, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            table.cell(11, 1).Alignment = DW.RtfWriter.Align.Right;
            table.cell(11, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            table.cell(11, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            // The note is set at size 8 and right aligned, the smallest text on the form.
            par = table.cell(11, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 8;
            par.Text = "(заполняется должностным лицом таможенного органа отправления)";

            // Counts all entries across every goods item, so the grid has exactly one data row per
            // entry. For two goods items with 3 and 2 entries, cnt is 5. With no goods or no
            // entries, cnt is 0 and the grid has only its two heading rows.
            int cnt = fData.Goodys.ToList().Sum(s => s.g44.List.Count);
            // The two extra rows are the column headings (row 0) and the column numbers 1 to 4
            // (row 1). Data rows therefore start at index 2.
            DW.RtfWriter.RtfTable tableDocs = doc.addTable(cnt + 2, 4);
            // Every cell of this grid gets single borders on all four sides, forming a full ruled
            // table. The widths 35, 170, 170 and 120 are repeated for the same column in every
            // row.
            tableDocs.cell(0, 0).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(0, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(0, 0).Width = 35;
            tableDocs.cell(0, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 0).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 0).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 0).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            DW.RtfWriter.RtfParagraph parDoc = tableDocs.cell(0, 0).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "№";
            tableDocs.cell(0, 1).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(0, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(0, 1).Width = 170;
            tableDocs.cell(0, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 1).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 1).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 1).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(0, 1).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "Наименование документа";
            tableDocs.cell(0, 2).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(0, 2).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(0, 2).Width = 170;
            tableDocs.cell(0, 2).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 2).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 2).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 2).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(0, 2).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "Номер и дата составления документа";
            tableDocs.cell(0, 3).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(0, 3).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(0, 3).Width = 120;
            tableDocs.cell(0, 3).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 3).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 3).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(0, 3).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(0, 3).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "Количество листов/ экземпляров";

            // Row 1 repeats the header cell formatting and holds only the column numbers "1" to
            // "4".
            tableDocs.cell(1, 0).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(1, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(1, 0).Width = 35;
            tableDocs.cell(1, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 0).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 0).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 0).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(1, 0).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "1";
            tableDocs.cell(1, 1).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(1, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(1, 1).Width = 170;
            tableDocs.cell(1, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 1).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 1).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 1).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(1, 1).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "2";
            tableDocs.cell(1, 2).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(1, 2).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(1, 2).Width = 170;
            tableDocs.cell(1, 2).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 2).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 2).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 2).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(1, 2).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "3";
            tableDocs.cell(1, 3).Alignment = DW.RtfWriter.Align.Left;
            tableDocs.cell(1, 3).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
            tableDocs.cell(1, 3).Width = 120;
            tableDocs.cell(1, 3).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 3).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 3).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
            tableDocs.cell(1, 3).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
            parDoc = tableDocs.cell(1, 3).addParagraph();
            parDoc.DefaultCharFormat.Font = fontTimes;
            parDoc.DefaultCharFormat.FontSize = 11;
            parDoc.Text = "4";


            // Running row counter, declared outside both lambdas. Both lambdas capture this one
            // variable, so numbering continues across goods items instead of restarting at each
            // item.
            int i = 0;
            // Walks goods in order and, within each item, its g44.List entries in order. Example:
            // items with 3 and 2 entries fill rows 2 to 6, numbered 1 to 5. This walk must visit
            // the same entries that were summed into cnt; otherwise rows would be missing or left
            // empty.
            fData.Goodys.ToList().ForEach(s => { s.g44.List.ToList().ForEach(d => {
                // Offset by 2 to skip the heading row and the column number row.
                tableDocs.cell(i + 2, 0).Alignment = DW.RtfWriter.Align.Left;
                tableDocs.cell(i + 2, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
                tableDocs.cell(i + 2, 0).Width = 35;
                tableDocs.cell(i + 2, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 0).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 0).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 0).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
                parDoc = tableDocs.cell(i + 2, 0).addParagraph();
                parDoc.DefaultCharFormat.Font = fontTimes;
                parDoc.DefaultCharFormat.FontSize = 11;
                // Printed numbers start at 1, while i starts at 0.
                parDoc.Text = (i + 1).ToString();
                // Unlike the left-aligned heading cells, the name and number cells of data rows
                // are centred. Their paragraphs get small left and right margins that keep text
                // off the cell borders.
                tableDocs.cell(i + 2, 1).Alignment = DW.RtfWriter.Align.Center;
                tableDocs.cell(i + 2, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
                tableDocs.cell(i + 2, 1).Width = 170;
                tableDocs.cell(i + 2, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 1).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 1).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 1).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
                parDoc = tableDocs.cell(i + 2, 1).addParagraph();
                parDoc.DefaultCharFormat.Font = fontTimes;
                parDoc.DefaultCharFormat.FontSize = 11;
                parDoc.Margins[DW.RtfWriter.Direction.Left] = 3; parDoc.Margins[DW.RtfWriter.Direction.Right] = 3;
                // With TDProperty.opisPrnt1 true, DocumentCode and a space come before
                // DocumentName. With code "K" and name "Invoice" the cell reads "K Invoice"; with
                // the flag false it reads "Invoice".
                parDoc.Text = (TDProperty.opisPrnt1 ? d.DocumentCode + " " : "") + d.DocumentName;
                tableDocs.cell(i + 2, 2).Alignment = DW.RtfWriter.Align.Center;
                tableDocs.cell(i + 2, 2).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
                tableDocs.cell(i + 2, 2).Width = 170;
                tableDocs.cell(i + 2, 2).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 2).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 2).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 2).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
                parDoc = tableDocs.cell(i + 2, 2).addParagraph();
                parDoc.DefaultCharFormat.Font = fontTimes;
                parDoc.DefaultCharFormat.FontSize = 11;
                parDoc.Margins[DW.RtfWriter.Direction.Left] = 3; parDoc.Margins[DW.RtfWriter.Direction.Right] = 3;
                // DateTime.MinValue marks an entry with no date, and then only DocumentNum is
                // printed. Otherwise the text is DocumentNum, then " от ", then the date as
                // dd.MM.yyyy with zero-padded day and month.
                parDoc.Text = d.DocumentDate == DateTime.MinValue ? d.DocumentNum : d.DocumentNum + " от " + d.DocumentDate.ToString("dd.MM.yyyy");
                // The last column gets borders, width and a formatted paragraph but no text, so it
                // prints empty for each document row.
                tableDocs.cell(i + 2, 3).Alignment = DW.RtfWriter.Align.Left;
                tableDocs.cell(i + 2, 3).AlignmentVertical = DW.RtfWriter.AlignVertical.Top;
                tableDocs.cell(i + 2, 3).Width = 120;
                tableDocs.cell(i + 2, 3).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 3).Borders[DW.RtfWriter.Direction.Left].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 3).Borders[DW.RtfWriter.Direction.Right].Style = DW.RtfWriter.BorderStyle.Single;
                tableDocs.cell(i + 2, 3).Borders[DW.RtfWriter.Direction.Top].Style = DW.RtfWriter.BorderStyle.Single;
                parDoc = tableDocs.cell(i + 2, 3).addParagraph();
                parDoc.DefaultCharFormat.Font = fontTimes;
                parDoc.DefaultCharFormat.FontSize = 11;
                // Incremented only after all four cells of this entry are written, so each of them
                // uses the same row index.
                i++;
            });
            });

            // Two rows, one column: the bold acknowledgement sentence is split across two rows at
            // a fixed point, each line centred at size 11.5.
            DW.RtfWriter.RtfTable tableFooter = doc.addTable(2, 1);
            tableFooter.cell(0, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter.cell(0, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = tableFooter.cell(0, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11.5f;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            par.Text = "С обязанностями, установленными статьей 223 Таможенного кодекса Таможенного";
            tableFooter.cell(1, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter.cell(1, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = tableFooter.cell(1, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11.5f;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            par.Text = "союза, ознакомлен.";

            // Carrier block of 3 rows by 6 columns. The columns are name (150), representative
            // name (150), spacer (10), signature (65), spacer (10) and date (120). The declarant
            // and officer blocks below use the same six widths, so the three signature blocks
            // share one column layout.
            DW.RtfWriter.RtfTable tableFooter2 = doc.addTable(3, 6);
            tableFooter2.cell(0, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter2.cell(0, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(0, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter2.cell(0, 0).Width = 150;
            par = tableFooter2.cell(0, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11;
            par.Margins[DW.RtfWriter.Direction.Left] = 3; par.Margins[DW.RtfWriter.Direction.Right] = 3;
            // The carrier's organization name is printed only when TDProperty.opisPrnt3 is true;
            // otherwise the underlined cell is given empty text.
            par.Text = TDProperty.opisPrnt3 ? fData.g50.Carrier.OrganizationName : "";
            tableFooter2.cell(1, 0).Alignment = DW.RtfWriter.Align.Left;
            tableFooter2.cell(1, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(1, 0).Width = 150;
            par = tableFooter2.cell(1, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            // Caption at size 9 under the underline; it names what belongs on the line above.
            par.Text = "(наименование перевозчика)";
            // Row 2 of column 0 holds no text; only its width is set, matching the other rows of
            // that column.
            tableFooter2.cell(2, 0).Width = 150;

            // The representative's name cell is underlined and gets a paragraph but no text.
            tableFooter2.cell(0, 1).Alignment = DW.RtfWriter.Align.Center;
            tableFooter2.cell(0, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(0, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter2.cell(0, 1).Width = 150;
            par = tableFooter2.cell(0, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11;
            par.Margins[DW.RtfWriter.Direction.Left] = 3; par.Margins[DW.RtfWriter.Direction.Right] = 3;
            tableFooter2.cell(1, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter2.cell(1, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(1, 1).Width = 150;
            par = tableFooter2.cell(1, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            // The caption is split across rows 1 and 2 of column 1, giving a fixed two-line break.
            par.Text = "(инициалы и фамилия";
            tableFooter2.cell(2, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter2.cell(2, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(2, 1).Width = 150;
            par = tableFooter2.cell(2, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "представителя перевозчика)";

            // Narrow spacer column, with no borders or text, separating the name columns from the
            // signature line.
            tableFooter2.cell(0, 2).Width = 10;
            tableFooter2.cell(1, 2).Width = 10;
            tableFooter2.cell(2, 2).Width = 10;

            // The signature column has only a bottom border in row 0 and the caption in row 1.
            tableFooter2.cell(0, 3).Width = 65;
            tableFooter2.cell(0, 3).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter2.cell(1, 3).Alignment = DW.RtfWriter.Align.Left;
            tableFooter2.cell(1, 3).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(1, 3).Width = 65;
            par = tableFooter2.cell(1, 3).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(подпись)";

            tableFooter2.cell(0, 4).Width = 10;
            tableFooter2.cell(1, 4).Width = 10;
            tableFooter2.cell(2, 4).Width = 10;

            // The date column follows the same pattern as the signature column: an underline in
            // row 0 and a caption in row 1.
            tableFooter2.cell(0, 5).Width = 120;
            tableFooter2.cell(0, 5).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter2.cell(1, 5).Alignment = DW.RtfWriter.Align.Left;
            tableFooter2.cell(1, 5).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter2.cell(1, 5).Width = 120;
            par = tableFooter2.cell(1, 5).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(дата)";


            // Same two-row bold acknowledgement layout as the first one, with different sentence
            // text. It precedes the declarant's signature block.
            DW.RtfWriter.RtfTable tableFooter3 = doc.addTable(2, 1);
            tableFooter3.cell(0, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter3.cell(0, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = tableFooter3.cell(0, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11.5f;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            par.Text = "С обязанностями, установленными статьями 227, 228 Таможенного кодекса Таможенного";
            tableFooter3.cell(1, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter3.cell(1, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            par = tableFooter3.cell(1, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11.5f;
            par.DefaultCharFormat.FontStyle.addStyle(DW.RtfWriter.FontStyleFlag.Bold);
            par.Text = "союза, ознакомлен.";

            // Declarant block of 5 rows, one more than the three captions strictly need. Column
            // 1's caption runs over four rows (1 to 4), and the six column widths match the
            // carrier block.
            DW.RtfWriter.RtfTable tableFooter4 = doc.addTable(5, 6);
            tableFooter4.cell(0, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter4.cell(0, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(0, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter4.cell(0, 0).Width = 150;
            par = tableFooter4.cell(0, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11;
            par.Margins[DW.RtfWriter.Direction.Left] = 3; par.Margins[DW.RtfWriter.Direction.Right] = 3;
            // With TDProperty.opisPrnt4 true, the cell shows the declarant organization name, a
            // space, then Address.StringValue. Otherwise it is given empty text.
            par.Text = TDProperty.opisPrnt4 ? fData.g50.Declarer.OrganizationName + " " + fData.g50.Declarer.Address.StringValue : ""; 
            tableFooter4.cell(1, 0).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(1, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(1, 0).Width = 150;
            par = tableFooter4.cell(1, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(наименование и адрес декларанта)";
            // Rows 2 to 4 of column 0 carry no text; only the width is set on them.
            tableFooter4.cell(2, 0).Width = 150;
            tableFooter4.cell(3, 0).Width = 150;
            tableFooter4.cell(4, 0).Width = 150;

            tableFooter4.cell(0, 1).Alignment = DW.RtfWriter.Align.Center;
            tableFooter4.cell(0, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(0, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter4.cell(0, 1).Width = 150;
            par = tableFooter4.cell(0, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11;
            par.Margins[DW.RtfWriter.Direction.Left] = 3; par.Margins[DW.RtfWriter.Direction.Right] = 3;
            // With TDProperty.opisPrnt5 false, this paragraph is given no text, so the underline
            // prints empty.
            if (TDProperty.opisPrnt5)
            {
                // n and s start empty and stay empty when the matching name part is null or only
                // whitespace. The checks below rely on that to decide which initials to add.
                string n = "", s = "";
                // Trim is used only to test for content. The initial itself is taken as the first
                // character of the untrimmed name.
                if (fData.g50.FillerName != null && fData.g50.FillerName.Trim().Length >= 1)
                {
                    n = fData.g50.FillerName.Substring(0, 1);
                }
                if (fData.g50.FillerMiddleName != null && fData.g50.FillerMiddleName.Trim().Length >= 1)
                {
                    s = fData.g50.FillerMiddleName.Substring(0, 1);
                }
                // Builds "surname initial." with the given-name initial first. For surname
                // "Surname", name "Name" and middle name "Middle", the result is "Surname N.M.".
                string s1 = fData.g50.FillerSurname;
                if (n != "")
                { s1 = s1 + " " + n + "."; }
                // The middle initial follows the first initial directly, with no space. It is
                // added only when a first initial exists, so a blank given name gives just the
                // surname even when a middle name is present.
                if (n != "" && s != "")
                { s1 = s1 + s + "."; }
                par.Text = s1;
            }
            // The representative caption runs over four rows, one phrase per row, at size 9.
            tableFooter4.cell(1, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(1, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(1, 1).Width = 150;
            par = tableFooter4.cell(1, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(инициалы и фамилия";
            tableFooter4.cell(2, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(2, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(2, 1).Width = 150;
            par = tableFooter4.cell(2, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "представителя декларанта,";
            tableFooter4.cell(3, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(3, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(3, 1).Width = 150;
            par = tableFooter4.cell(3, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "подающего транзитную";
            tableFooter4.cell(4, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(4, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(4, 1).Width = 150;
            par = tableFooter4.cell(4, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "декларацию)";

            // Spacer column with the same width of 10 in every row of this block.
            tableFooter4.cell(0, 2).Width = 10;
            tableFooter4.cell(1, 2).Width = 10;
            tableFooter4.cell(2, 2).Width = 10;
            tableFooter4.cell(3, 2).Width = 10;
            tableFooter4.cell(4, 2).Width = 10;

            // The signature underline sits in row 0, with its caption in row 1.
            tableFooter4.cell(0, 3).Width = 65;
            tableFooter4.cell(0, 3).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter4.cell(1, 3).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(1, 3).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(1, 3).Width = 65;
            par = tableFooter4.cell(1, 3).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(подпись)";

            tableFooter4.cell(0, 4).Width = 10;
            tableFooter4.cell(1, 4).Width = 10;
            tableFooter4.cell(2, 4).Width = 10;
            tableFooter4.cell(3, 4).Width = 10;
            tableFooter4.cell(4, 4).Width = 10;

            // Date column: an underline in row 0 and a caption in row 1.
            tableFooter4.cell(0, 5).Width = 120;
            tableFooter4.cell(0, 5).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter4.cell(1, 5).Alignment = DW.RtfWriter.Align.Left;
            tableFooter4.cell(1, 5).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter4.cell(1, 5).Width = 120;
            par = tableFooter4.cell(1, 5).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(дата представления описи)";

            // Customs officer block of 5 rows with the same six column widths. Both underlined
            // name cells in row 0 get paragraphs without text, and no TDProperty flag or fData
            // value is read here.
            DW.RtfWriter.RtfTable tableFooter5 = doc.addTable(5, 6);
            tableFooter5.cell(0, 0).Alignment = DW.RtfWriter.Align.Center;
            tableFooter5.cell(0, 0).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(0, 0).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter5.cell(0, 0).Width = 150;
            par = tableFooter5.cell(0, 0).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11;
            par.Margins[DW.RtfWriter.Direction.Left] = 3; par.Margins[DW.RtfWriter.Direction.Right] = 3;
            tableFooter5.cell(1, 0).Width = 150;
            tableFooter5.cell(2, 0).Width = 150;
            tableFooter5.cell(3, 0).Width = 150;
            tableFooter5.cell(4, 0).Width = 150;

            tableFooter5.cell(0, 1).Alignment = DW.RtfWriter.Align.Center;
            tableFooter5.cell(0, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(0, 1).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter5.cell(0, 1).Width = 150;
            par = tableFooter5.cell(0, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 11;
            par.Margins[DW.RtfWriter.Direction.Left] = 3; par.Margins[DW.RtfWriter.Direction.Right] = 3;
            // The caption under the officer's name runs over rows 1 to 3 of column 1. Row 4 has no
            // text in any column.
            tableFooter5.cell(1, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter5.cell(1, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(1, 1).Width = 150;
            par = tableFooter5.cell(1, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "(инициалы и фамилия";
            tableFooter5.cell(2, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter5.cell(2, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(2, 1).Width = 150;
            par = tableFooter5.cell(2, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "должностного лица таможенного";
            tableFooter5.cell(3, 1).Alignment = DW.RtfWriter.Align.Left;
            tableFooter5.cell(3, 1).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(3, 1).Width = 150;
            par = tableFooter5.cell(3, 1).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            par.Text = "органа)";

            tableFooter5.cell(0, 2).Width = 10;
            tableFooter5.cell(1, 2).Width = 10;
            tableFooter5.cell(2, 2).Width = 10;
            tableFooter5.cell(3, 2).Width = 10;
            tableFooter5.cell(4, 2).Width = 10;

            tableFooter5.cell(0, 3).Width = 65;
            tableFooter5.cell(0, 3).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter5.cell(1, 3).Alignment = DW.RtfWriter.Align.Left;
            tableFooter5.cell(1, 3).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(1, 3).Width = 65;
            par = tableFooter5.cell(1, 3).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            // The signature caption here differs from the carrier and declarant blocks, though the
            // cell layout is the same.
            par.Text = "(подпись, ЛНП)";

            tableFooter5.cell(0, 4).Width = 10;
            tableFooter5.cell(1, 4).Width = 10;
            tableFooter5.cell(2, 4).Width = 10;
            tableFooter5.cell(3, 4).Width = 10;
            tableFooter5.cell(4, 4).Width = 10;

            tableFooter5.cell(0, 5).Width = 120;
            tableFooter5.cell(0, 5).Borders[DW.RtfWriter.Direction.Bottom].Style = DW.RtfWriter.BorderStyle.Single;
            tableFooter5.cell(1, 5).Alignment = DW.RtfWriter.Align.Left;
            tableFooter5.cell(1, 5).AlignmentVertical = DW.RtfWriter.AlignVertical.Middle;
            tableFooter5.cell(1, 5).Width = 120;
            par = tableFooter5.cell(1, 5).addParagraph();
            par.DefaultCharFormat.Font = fontTimes;
            par.DefaultCharFormat.FontSize = 9;
            // The last caption on the form; its wording differs from the declarant block's date
            // caption.
            par.Text = "(дата выпуска товаров)";

            // The document is written only here, after all tables are built. Any exception thrown
            // earlier, including from the data reads above, means save is never reached.
            doc.save(fileName);
        }
    }
}
