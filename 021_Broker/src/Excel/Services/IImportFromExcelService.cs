/*
 * Excel import in two steps: a preview table limited to a maximum row and column, then rows read
 * through a map of names to integer positions.
 */
using System.Collections.Generic;
using System.Data;

namespace Broker.Excel.Services;

public interface IImportFromExcelService
{
  DataTable ImportPreviewDataTableFromExcelFile(string filePath, int importZoneMaxRow, int importZoneMaxColumn);
  List<Dictionary<string, string>> ImportDataByMap(string filePath, Dictionary<string, int> map, int startRow, int endRow);
}
