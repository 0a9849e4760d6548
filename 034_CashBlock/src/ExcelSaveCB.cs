/*
 * Writes an act to an .xlsx workbook with ClosedXML. The single sheet holds a header with the
 * supplier, buyer and contract, then a numbered table of the non-empty services, then a totals
 * row. The constructor fixes the act and the target path. ExcelExport recalculates the act before
 * it reads any value. Any exception while the workbook is built or saved is shown in a message box
 * and returned as false.
 */
using System;
using System.Diagnostics;
using System.Linq;
using BrokerDataClasses.CashBlock;
using ClosedXML.Excel;

namespace CashBlock
{
    /// <summary>
    /// Выгрузка акта в Excel (.xlsx): реквизиты акта и сторон, таблица услуг и итоги.
    /// </summary>
    public class ExcelSaveCB
    {
        private readonly ActDoc fAct;
        private readonly string fFileName;

        public ExcelSaveCB(ActDoc act, string fileName)
        {
            fAct = act;
            fFileName = fileName;
        }

        /// <summary>
        /// Пишет файл; при openFile открывает его. Ложь, если файл записать не удалось
        /// (например, он открыт в Excel) — причину показывают пользователю.
        /// </summary>
        public bool ExcelExport(bool openFile)
        {
            // Runs before any value is read, so every sum written below comes from the
            // recalculated act.
            fAct.Recalc();
            try
            {
                using (XLWorkbook book = new XLWorkbook())
                {
                    IXLWorksheet sheet = book.Worksheets.Add("Акт");
                    // When ActDate has no value, the title leaves out the whole " от " part.
                    sheet.Cell(1, 1).Value = "Акт выполненных работ (оказанных услуг) № " + fAct.GetNumID() +
                        (fAct.ActDate.HasValue ? " от " + fAct.ActDate.Value.ToString("dd.MM.yyyy") : "");
                    sheet.Cell(1, 1).Style.Font.Bold = true;
                    sheet.Cell(3, 1).Value = "Исполнитель:";
                    sheet.Cell(3, 2).Value = fAct.Supplier.StringValue;
                    sheet.Cell(4, 1).Value = "Заказчик:";
                    sheet.Cell(4, 2).Value = fAct.Buyer.StringValue;
                    sheet.Cell(5, 1).Value = "Договор:";
                    sheet.Cell(5, 2).Value = fAct.DeliveryContract_NUM ?? "";

                    string[] head = { "№", "Наименование", "Ед. изм.", "Кол-во", "Цена", "Сумма без НДС", "НДС", "Всего" };
                    for (int c = 0; c < head.Length; c++)
                    {
                        sheet.Cell(7, c + 1).Value = head[c];
                        sheet.Cell(7, c + 1).Style.Font.Bold = true;
                    }
                    // Data rows start at row 8, just under the header in row 7. Only exported
                    // services advance num, so skipped empty services leave no gaps: services A,
                    // empty, B get the numbers 1 and 2.
                    int row = 8;
                    int num = 1;
                    foreach (ActService service in fAct.Services.Where(s => !s.IsEmpty))
                    {
                        sheet.Cell(row, 1).Value = num++;
                        sheet.Cell(row, 2).Value = service.Name ?? "";
                        sheet.Cell(row, 3).Value = service.Unit ?? "";
                        sheet.Cell(row, 4).Value = service.Quantity;
                        sheet.Cell(row, 5).Value = service.CostTenge;
                        sheet.Cell(row, 6).Value = service.SumWithoutNDS;
                        sheet.Cell(row, 7).Value = service.NDSSum;
                        sheet.Cell(row, 8).Value = service.Total;
                        row++;
                    }
                    // After the loop, row is the first free row. The totals sit directly under the
                    // last service, or in row 8 when no service was written.
                    sheet.Cell(row, 2).Value = "Итого:";
                    sheet.Cell(row, 2).Style.Font.Bold = true;
                    sheet.Cell(row, 6).Value = fAct.NoNDSCost;
                    sheet.Cell(row, 7).Value = fAct.NDS;
                    sheet.Cell(row, 8).Value = fAct.Price;
                    // The two-decimal format covers columns 4 to 8, from the first data row
                    // through the totals row.
                    sheet.Range(8, 4, row, 8).Style.NumberFormat.Format = "0.00";
                    sheet.Columns().AdjustToContents();
                    book.SaveAs(fFileName);
                }
            }
            catch (Exception error)
            {
                ShowError(error);
                return false;
            }
            // The file is opened only after a successful save.
            if (openFile)
            {
                Process.Start(fFileName);
            }
            return true;
        }

        /// <summary>
        /// Shows only the exception's Message, in a modal WPF error box.
        /// </summary>
        private static void ShowError(Exception error)
        {
            System.Windows.MessageBox.Show(error.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
