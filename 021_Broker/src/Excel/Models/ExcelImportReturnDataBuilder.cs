/*
 * Holds the values read by an Excel import, one typed list per parameter declared in the
 * parameters builder. The lists are created once, in the constructor. TryAddValue converts and
 * validates each cell into its parameter's list, and CheckAndFillNotSelectedParamCollections pads
 * lists left empty to the row count. Callers then read results typed through GetDataForParameter,
 * or all at once.
 */
namespace Broker.Excel.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ExcelImportReturnDataBuilder
    {
        public int RowsCount { get; private set; }

        public bool IsAddImportedToAllGoods { get; private set; }

        public bool IsClearOriginalList { get; private set; }

        private readonly ExcelImportParametersBuilder _parametersBuilder;

        private readonly Dictionary<string, IExcelImportReturnDataList> _storage = [];

        public ExcelImportReturnDataBuilder(ExcelImportParametersBuilder parametersBuilder)
        {
            _parametersBuilder = parametersBuilder;

            foreach (var param in _parametersBuilder.IncludeParameters.Values)
            {
                // The list's generic argument comes from the parameter's runtime Type, so an int?
                // parameter gets an ExcelImportReturnDataList<int?>. That constructor checks that
                // the two types agree.
                var excelImportType = typeof(ExcelImportReturnDataList<>).MakeGenericType(param.Type);
                _storage.Add(param.Id, (IExcelImportReturnDataList) Activator.CreateInstance(excelImportType, [param]));
            }
        }

        public bool TryAddValue(string parameterId, int rowNumber, string value, out List<string> errMessages)
        {
            errMessages = [];

            // Storage is filled only in the constructor. A parameter added to the parameters
            // builder afterwards passes this check but reaches the throw at the end.
            if (!_parametersBuilder.IncludeParameters.TryGetValue(parameterId, out _))
            {
                throw new InvalidOperationException("Возможен некорректно сформированный запрос к окну импорта Excel. Не обнаружен параметр с id: " + parameterId);
            }

            if (_storage.TryGetValue(parameterId, out var list))
            {
                var validateResult = list.TryValidateAndAddRow(rowNumber, value, out var errorValidMessage);
                if (!validateResult)
                {
                    errMessages.Add(errorValidMessage);
                    return false;
                }

                // RowsCount follows the length of whichever list was written last; the padding
                // step later uses it as the row total.
                RowsCount = list.Count;
                return true;
            }

            throw new InvalidOperationException("Возможен некорректно сформированный запрос к окну импорта Excel. Не обнаружен параметр с id: " + parameterId);
        }

        public IEnumerable<T> GetDataForParameter<T>(string parameterId)
        {
            if (_storage.TryGetValue(parameterId, out var list))
            {
                // If T differs from the list's element type, the pattern fails and an empty
                // sequence is returned, just as for an unknown id.
                if (list is ExcelImportReturnDataList<T> pointRows)
                {
                    return pointRows.RowsList;
                }
            }

            return [];
        }

        public Dictionary<string, IExcelImportReturnDataList> GetAllRerturnData()
        {
            // The live dictionary is returned, so changes made by the caller affect this builder.
            return _storage;
        }

        public ExcelImportReturnDataBuilder SetClearOriginalList(bool isClearOriginalList)
        {
            IsClearOriginalList = isClearOriginalList;
            return this;
        }

        public ExcelImportReturnDataBuilder SetAddImportedToAllGoods(bool isAddImportedToAllGoods)
        {
            IsAddImportedToAllGoods = isAddImportedToAllGoods;
            return this;
        }

        /// <summary>
        /// Заполняет пустые коллекции значениями по умолчанию
        /// </summary>
        public ExcelImportReturnDataBuilder CheckAndFillNotSelectedParamCollections()
        {
            if (_parametersBuilder.NotSelectedParameterEmptyReturnAvaliable)
            {
                return this;
            }

            var notFilledCollection = _storage.Values.Where(c => c.Count == 0);

            foreach (var notFilled in notFilledCollection)
            {
                // Each empty list gets RowsCount blank entries, which the list turns into its
                // parameter's default. With RowsCount 3, an untouched list ends with three
                // defaults.
                for (var i = 0; i < RowsCount; i++)
                {
                    var isSuccessEmpty = notFilled.TryValidateAndAddRow(i, null, out var exc);

                    if (!isSuccessEmpty)
                    {
                        throw new InvalidOperationException("Ошибка заполнения пустых коллекций. Вероятно конструктор параметров имеет валидацию на принимаемые значение и не принимает default значения. Детали: " + exc);
                    }
                }
            }

            return this;
        }
    }
}
