namespace Broker.Excel.Services;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Models;

/// <summary>
/// Импорт из Excel для редакторов граф: выбор файла, сопоставление параметров столбцам книги,
/// чтение и проверка значений.
/// </summary>
public static class ImportFromExcelProvider
{
    /// <summary>
    /// False when the user cancels the file or column choice, or when the book can't be read or a
    /// rule or value is rejected (the messages are shown); then returnData is null.
    /// </summary>
    public static bool TryImportFromExcel(ExcelImportParametersBuilder parameters, out ExcelImportReturnDataBuilder returnData)
    {
        returnData = null;
        var fileDialog = new OpenFileDialog { Filter = "Книга Excel (*.xlsx)|*.xlsx" };
        if (fileDialog.ShowDialog() != true)
        {
            return false;
        }

        IImportFromExcelService service = new ImportFromExcelService();
        List<string> errors;
        try
        {
            var preview = service.ImportPreviewDataTableFromExcelFile(fileDialog.FileName, parameters.TableRowsMaxCount, parameters.TableColumnsMaxCount);
            var window = new ExcelImportWindow(parameters, preview) { Owner = Application.Current?.MainWindow };
            if (window.ShowDialog() != true)
            {
                return false;
            }

            returnData = Import(service, fileDialog.FileName, parameters, window.Map, window.StartRow, window.EndRow, out errors);
            returnData?.SetClearOriginalList(window.IsClearOriginalList).SetAddImportedToAllGoods(window.IsAddImportedToAllGoods);
        }
        catch (System.Exception ex)
        {
            errors = [ex.Message];
        }

        if (returnData == null)
        {
            MessageBox.Show(string.Join("\n", errors.Take(20)), "Импорт из Excel", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the mapped columns of rows startRow..endRow into a new return builder. Rows whose
    /// mapped cells are all empty are skipped; each message names the sheet row. Null with the
    /// messages when a rule fails or any value is refused.
    /// </summary>
    public static ExcelImportReturnDataBuilder Import(IImportFromExcelService service, string filePath, ExcelImportParametersBuilder parameters,
        Dictionary<string, int> map, int startRow, int endRow, out List<string> errors)
    {
        if (!parameters.TryCheckRules(map.Keys, out var ruleErrors))
        {
            errors = ruleErrors.ToList();
            return null;
        }

        errors = [];
        var returnData = new ExcelImportReturnDataBuilder(parameters);
        var rows = service.ImportDataByMap(filePath, map, startRow, endRow);
        for (var i = 0; i < rows.Count; i++)
        {
            if (rows[i].Values.All(string.IsNullOrWhiteSpace))
            {
                continue;
            }

            foreach (var cell in rows[i])
            {
                if (!returnData.TryAddValue(cell.Key, startRow + i, cell.Value, out var messages))
                {
                    errors.AddRange(messages);
                }
            }
        }

        if (errors.Count > 0)
        {
            return null;
        }

        return returnData.CheckAndFillNotSelectedParamCollections();
    }
}
