/*
 * Describes one typed column that the Excel import can fill: its id, shown name, default for blank
 * cells, optional hint, error format and validator. The untyped members let code holding only the
 * interface read the default and validate a boxed value.
 */
namespace Broker.Excel.Models;

using System;

public class ExcelImportIncludeParameter<T> : IExcelImportIncludeParameter
{
    public string Id { get; set; }

    public T DefaultValue { get; set; }


    public Type Type { get; set; }


    public string VisibleName { get; set; }

    public string Hint { get; set; }

    public string CellErrorMessageFormat { get; set; }

    public Func<T, ValidationResult> ValidationDelegate { get; set; }
    

    public object GetDefaultValue()
    {
        return DefaultValue;
    }

    public ValidationResult ValidateAndReturnErrors(int rowNumber, object value)
    {
        // With no validator, every value passes. Otherwise a value that does not cast to T becomes
        // a failed result naming the row and VisibleName, rather than an exception.
        if (ValidationDelegate == null)
        {
            return new ValidationResult
            {
                IsSuccess = true,
                ErrorMessage = null
            };
        }

        try
        {
            var typedValue = (T) value;
            return ValidationDelegate.Invoke(typedValue);
        }
        catch (InvalidCastException)
        {
            return new ValidationResult
            {
                IsSuccess = false,
                ErrorMessage = $"Тип данных ячейки в строке {rowNumber} не подходит для импорта в параметр {VisibleName}"
            };
        }

    }
}
