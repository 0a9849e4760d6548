/*
 * Accumulates the converted values of one import parameter, one entry per accepted cell. Cell text
 * is turned into T through ImportTypeConverter, and the parameter's validator is then applied.
 */
namespace Broker.Excel.Models
{
    using System;
    using System.Collections.Generic;
    using Services;

    public class ExcelImportReturnDataList<T> : IExcelImportReturnDataList
    {
        private readonly IImportTypeConverter _converter;

        private readonly IExcelImportIncludeParameter _parameter;

        public string ParameterId { get; set; }

        public int Count => RowsList.Count;

        public List<T> RowsList { get; private set; } = [];

        public ExcelImportReturnDataList(IExcelImportIncludeParameter parameter)
        {
            _parameter = parameter;

            var type = typeof(T);
            // T must equal the parameter's declared Type, or the default and converted values
            // could not be stored in List<T>.
            if (type != _parameter.Type)
            {
                throw new InvalidOperationException("Некорректный переданный параметр, его тип " + _parameter.Type.Name + " не соотвествует типо объявляемой возвратной коллекции " + type.Name);
            }

            _converter = new ImportTypeConverter();
        }

        public bool TryValidateAndAddRow(int rowNumber, string value, out string errorMessage)
        {
            errorMessage = null;


            // Blank or whitespace-only cells skip conversion and validation and add the
            // parameter's default, so a validator never sees them.
            if (string.IsNullOrWhiteSpace(value))
            {
                var empty = (T) _parameter.GetDefaultValue();
                RowsList.Add(empty);
                return true;
            }

            var result = _converter.TryConvertByType(value, _parameter, out T parameterResult);
            if (result)
            {
                var validateResult = _parameter.ValidateAndReturnErrors(rowNumber, parameterResult);
                if (!validateResult.IsSuccess)
                {
                    errorMessage = validateResult.ErrorMessage;
                    return false;
                }

                RowsList.Add(parameterResult);
                return true;
            }


            // Reached when the converter rejects the text. On each failing path, nothing is added
            // to RowsList.
            errorMessage = $"Тип данных ячейки в строке {rowNumber}: {PerformErrorValueStr(value)} не подходит для импорта в параметр {_parameter.VisibleName}";
            return false;
        }

        private string PerformErrorValueStr(string value)
        {
            const int valueStrMaxLength = 20;

            if (string.IsNullOrEmpty(value))
            {
                return "NULL";
            }

            if (value.Length <= valueStrMaxLength)
            {
                return value;
            }

            // Long cell text is cut for the message: a 25-character value shows as its first 20
            // characters followed by "...".
            return value.Substring(0, valueStrMaxLength) + "...";
        }
    }
}
