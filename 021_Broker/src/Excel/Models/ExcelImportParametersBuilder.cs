/*
 * Collects, through chained calls, the typed parameters an Excel import window may fill, rules on
 * which parameter ids must be chosen together, and table size limits. A return-data builder later
 * reads IncludeParameters to create one typed list per id. TryCheckRules is run against the chosen
 * ids to gather the message of every failing rule. Every AddParameter overload ends in the
 * four-argument form, so ids, defaults and validators are stored in one place.
 */
namespace Broker.Excel.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ExcelImportParametersBuilder
    {
        /// <summary>
        /// Set only by AvaliableNotSelectedParamEmptyReturn. When true, parameters that received no
        /// data stay empty instead of being padded with defaults by the return-data builder.
        /// </summary>
        public bool NotSelectedParameterEmptyReturnAvaliable { get; private set; }

        public int TableRowsMaxCount { get; private set; }

        public int TableColumnsMaxCount { get; private set; }

        public Dictionary<string, IExcelImportIncludeParameter> IncludeParameters { get; private set; }

        public List<ExcelImportRule> ImportRules { get; private set; }

        public ExcelImportParametersBuilder()
        {
            IncludeParameters = [];
            ImportRules = [];
            // Excel: количество доступных для заполнения столбцов (26) 
            TableColumnsMaxCount = 26;

            // Excel: количество доступных для заполнения строк (15)
            // пользователи выразили желание ограничить кол-во выделяемых строк значением 15
            TableRowsMaxCount = 15;
        }

        public static ExcelImportParametersBuilder Init()
        {
            return new ExcelImportParametersBuilder();
        }

        public bool TryCheckRules(IEnumerable<string> ids, out IEnumerable<string> errorMessages)
        {
            // Every rule is evaluated, not just those up to the first failure, so all messages
            // come back together. ToList fixes the result so the predicates are not run again when
            // the caller enumerates it.
            errorMessages = ImportRules
                .Where(rule => !rule.RuleIdListPredicate.Invoke(ids))
                .Select(rule => rule.MessageForError)
                .ToList();

            if (errorMessages.Any())
            {
                return false;
            }

            return true;
        }


        public ExcelImportParametersBuilder AddParameter<T>(string id, T defaultValue)
        {
            return AddParameter<T>(id, id, defaultValue, null);
        }

        public ExcelImportParametersBuilder AddParameter<T>(string id)
        {
            return AddParameter<T>(id, id, default, null);
        }


        public ExcelImportParametersBuilder AddParameter<T>(string id, string visibleName, T defaultValue)
        {
            return AddParameter<T>(id, visibleName, defaultValue, null);
        }

        public ExcelImportParametersBuilder AddParameter<T>(string id, string visibleName)
        {
            return AddParameter<T>(id, visibleName, default, null);
        }


        public ExcelImportParametersBuilder AddParameter<T>(string id, string visibleName,
            Func<T, ValidationResult> validatePredicate)
        {
            return AddParameter(id, visibleName, default, validatePredicate);
        }

        public ExcelImportParametersBuilder AddParameter<T>(
            string id,
            string visibleName,
            T defaultValue,
            Func<T, ValidationResult> validatePredicate)
        {
            // Dictionary.Add throws on a repeated id, so each id can be registered only once. Type
            // is taken from T, so the return list created for this parameter gets the matching
            // element type.
            IncludeParameters.Add(id, new ExcelImportIncludeParameter<T>
            {
                Id = id,
                Type = typeof(T),
                VisibleName = visibleName,
                DefaultValue = defaultValue,
                ValidationDelegate = validatePredicate
            });
            return this;
        }


        public ExcelImportParametersBuilder SetParameterHint(string id, string hint)
        {
            // The id must already have been added, or the indexer throws KeyNotFoundException; the
            // same holds for SetCellErrorMessage.
            IncludeParameters[id].Hint = hint;
            return this;
        }

        public ExcelImportParametersBuilder SetCellErrorMessage(string id, string messageFormat)
        {
            IncludeParameters[id].CellErrorMessageFormat = messageFormat;
            return this;
        }

        public ExcelImportParametersBuilder AddRequiredRule(string originId, string targetId, string messageForError)
        {
            if (string.IsNullOrEmpty(messageForError))
            {
                // A null or empty message is replaced by a generated one naming both ids.
                messageForError = $"Параметр {originId} требует выбора {targetId}";
            }

            // The rule fails only when originId is chosen and targetId is not. Ids {A} fail for
            // origin A and target B, while {A, B}, {B} and an empty list pass.
            AddRule(messageForError, ids =>
            {
                if (ids.Contains(originId))
                {
                    return ids.Contains(targetId);
                }

                return true;
            });
            return this;
        }

        public ExcelImportParametersBuilder AddRule(string messageForError, Func<IEnumerable<string>, bool> validatePredicate)
        {
            ImportRules.Add(new ExcelImportRule
            {
                MessageForError = messageForError,
                RuleIdListPredicate = validatePredicate
            });
            return this;
        }


        #region Параметры настройки моделей таблиц Excel

        /// <summary>
        /// Replaces the constructor's limits of 15 rows and 26 columns.
        /// </summary>
        public ExcelImportParametersBuilder SetTableMaxSizes(int rowsMaxCount, int columnsMaxCount)
        {
            TableRowsMaxCount = rowsMaxCount;
            TableColumnsMaxCount = columnsMaxCount;
            return this;
        }

        public ExcelImportParametersBuilder AvaliableNotSelectedParamEmptyReturn()
        {
            NotSelectedParameterEmptyReturnAvaliable = true;
            return this;
        }

        #endregion

    }
}
