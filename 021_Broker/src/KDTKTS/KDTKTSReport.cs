using System.Linq;
using BrokerDataClasses;
using ClosedXML.Excel;

namespace Broker
{
    /// <summary>
    /// The KDT-KTS report (ribbon "Отчет КДТ"): the goods with their values before and after the correction on the
    /// template's first sheet, one row per goods item under the two header rows, as the declaration's specification
    /// report (SaveToExcelFile) lays out its goods.
    /// </summary>
    public static class KDTKTSReport
    {
        private static readonly string[] Headers =
        {
            "Номер товара", "Код ТНВЭД", "Описание товара", "Вес нетто до", "Вес нетто после",
            "Фактурная стоимость до", "Фактурная стоимость после", "Таможенная стоимость до", "Таможенная стоимость после"
        };

        public static void MakeReport(this BrokerDataClasses.KDTKTS.KDTKTS kdtkts, string fileName, string template)
        {
            using (XLWorkbook workbook = new XLWorkbook(template))
            {
                IXLWorksheet ws = workbook.Worksheet(1);
                ws.Name = "КДТ";
                ws.Cell(1, 1).Value = "КДТ к ДТ " + kdtkts.DT?.gA?.StringValue;
                ws.Cell(1, 1).Style.Font.Bold = true;
                for (int c = 0; c < Headers.Length; c++)
                {
                    ws.Cell(2, c + 1).Value = "Графа" + new[] { "32", "33", "31", "38", "38", "42", "42", "45", "45" }[c];
                    ws.Cell(3, c + 1).Value = Headers[c];
                }
                ws.SheetView.FreezeRows(3);
                int row = 4;
                foreach (BrokerDataClasses.KDTKTS.KDTKTSGoody goody in kdtkts.Goodys.Concat(kdtkts.ListGoodys).OfType<BrokerDataClasses.KDTKTS.KDTKTSGoody>())
                {
                    ws.Cell(row, 1).Value = goody.GoodyNum;
                    ws.Cell(row, 2).Value = goody.g33;
                    ws.Cell(row, 3).Value = goody.g31?.StringValue;
                    ws.Cell(row, 4).Value = goody.g38_prev;
                    ws.Cell(row, 5).Value = goody.g38;
                    ws.Cell(row, 6).Value = goody.g42_prev;
                    ws.Cell(row, 7).Value = goody.g42.Count;
                    ws.Cell(row, 8).Value = goody.G45Prev;
                    ws.Cell(row, 9).Value = goody.g45;
                    row++;
                }
                workbook.SaveAs(fileName);
            }
        }
    }
}
