namespace Broker.Excel.Services;

using Models;

/// <summary>
/// Импортирует значение на основе данных о параметре
/// Converts cell text to a typed value for a given import parameter.
/// </summary>
public interface IImportTypeConverter
{
    /// <summary>
    /// Конвертирует данные на основе типа
    /// Returns false when the text cannot be converted to the requested type.
    /// </summary>
    public bool TryConvertByType<T>(string value, IExcelImportIncludeParameter parameter, out T result);
}
