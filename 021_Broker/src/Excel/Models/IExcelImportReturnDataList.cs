/*
 * Collects imported rows; each row's string is validated and rejected rows report an error
 * message.
 */
namespace Broker.Excel.Models;

public interface IExcelImportReturnDataList
{
  int Count { get; }
  bool TryValidateAndAddRow(int rowNumber, string value, out string errorMessage);
}
