/*
 * One importable column parameter: its identity, value type and display text, plus a default value
 * and per-row validation of a cell value.
 */
using System;

namespace Broker.Excel.Models;

public interface IExcelImportIncludeParameter
{
  string Id { get; set; }
  Type Type { get; set; }
  string VisibleName { get; set; }
  string Hint { get; set; }
  string CellErrorMessageFormat { get; set; }
  object GetDefaultValue();
  ValidationResult ValidateAndReturnErrors(int rowNumber, object value);
}
