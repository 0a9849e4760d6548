using Broker.Excel.Models;

namespace Broker.Excel.Services;

/// <summary>
/// Converts cell text to a typed value for a given import parameter.
/// </summary>
public interface IImportTypeConverter
{
  /// <summary>
  /// Returns false when the text cannot be converted to the requested type.
  /// </summary>
  bool TryConvertByType<T>(string value, IExcelImportIncludeParameter parameter, out T result);
}
