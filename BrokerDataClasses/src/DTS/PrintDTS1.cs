using ClosedXML.Excel;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Печать ДТС-1 в книгу Excel по шаблону.
    /// </summary>
    public static class PrintDTS1
    {
        /// <summary>
        /// Заполняет первый лист шаблона templatePath графами ДТС и пишет книгу в outputPath: пояснение
        /// графы 7в - в ячейку B33, когда графа 7в отмечена.
        /// </summary>
        public static void ExportExcel(DTS1 dts, string templatePath, string outputPath)
        {
            using (XLWorkbook book = new XLWorkbook(templatePath))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                if (dts.G7v)
                    sheet.Cell("B33").SetValue(dts.G7v_str ?? "");
                book.SaveAs(outputPath);
            }
        }
    }
}
