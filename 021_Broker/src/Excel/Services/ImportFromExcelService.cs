namespace Broker.Excel.Services;

using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

/// <summary>
/// Читает первый лист книги Excel (.xlsx) через ClosedXML. Строки и столбцы нумеруются с 1, как в
/// Excel. Числа и даты отдаются текстом в культуре ru-RU, в которой их читает ImportTypeConverter.
/// </summary>
public class ImportFromExcelService : IImportFromExcelService
{
    private static readonly CultureInfo RuCulture = CultureInfo.GetCultureInfo("ru-RU");

    /// <summary>
    /// Columns are named by their Excel letters (A, B, ...); rows stop at the last used row.
    /// </summary>
    public DataTable ImportPreviewDataTableFromExcelFile(string filePath, int importZoneMaxRow, int importZoneMaxColumn)
    {
        var table = new DataTable();
        using var workbook = OpenWorkbook(filePath);
        var sheet = workbook.Worksheet(1);

        for (var column = 1; column <= importZoneMaxColumn; column++)
        {
            table.Columns.Add(XLHelper.GetColumnLetterFromNumber(column));
        }

        var lastRow = System.Math.Min(importZoneMaxRow, sheet.LastRowUsed()?.RowNumber() ?? 0);
        for (var row = 1; row <= lastRow; row++)
        {
            table.Rows.Add(Enumerable.Range(1, importZoneMaxColumn).Select(column => (object) CellText(sheet.Cell(row, column))).ToArray());
        }

        return table;
    }

    /// <summary>
    /// An endRow below startRow reads to the last used row of the sheet.
    /// </summary>
    public List<Dictionary<string, string>> ImportDataByMap(string filePath, Dictionary<string, int> map, int startRow, int endRow)
    {
        var result = new List<Dictionary<string, string>>();
        using var workbook = OpenWorkbook(filePath);
        var sheet = workbook.Worksheet(1);

        if (endRow < startRow)
        {
            endRow = sheet.LastRowUsed()?.RowNumber() ?? 0;
        }

        for (var row = startRow; row <= endRow; row++)
        {
            result.Add(map.ToDictionary(pair => pair.Key, pair => CellText(sheet.Cell(row, pair.Value))));
        }

        return result;
    }

    /// <summary>
    /// The file is opened for reading only, so a book still open in Excel can be imported.
    /// </summary>
    private static XLWorkbook OpenWorkbook(string filePath)
    {
        using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new XLWorkbook(stream);
    }

    private static string CellText(IXLCell cell)
    {
        var value = cell.Value;
        switch (value.Type)
        {
            case XLDataType.Blank:
                return null;
            case XLDataType.Number:
                return value.GetNumber().ToString(RuCulture);
            case XLDataType.DateTime:
                return value.GetDateTime().ToString(RuCulture);
            case XLDataType.Boolean:
                return value.GetBoolean() ? "true" : "false";
            case XLDataType.Text:
                return value.GetText();
            default:
                return cell.GetFormattedString();
        }
    }
}
