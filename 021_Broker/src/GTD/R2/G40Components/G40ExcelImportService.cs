/*
 * Imports rows from an Excel sheet into the document list of a G40 entry, one DocG40 per row.
 * CreateParameters describes every column with a caption, a default value and an optional
 * validator, and ImportFromExcelProvider runs the import with them. ImportAndSet then hands the
 * result to SetData, either for this g40 or for the g40 of every good in the owning GTD. SetData
 * reads each column into an array and builds DocG40 objects row by row while loading mode is on
 * and list change events are off. The "calculate" column is stored as text and turned into a bool
 * through sets of accepted words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using ClosedXML.Excel;
using Broker.Excel.Models;
using Broker.Excel.Services;

namespace Broker.GTD.R2.G40Components
{
    using GTD = BrokerDataClasses.GTD;

    public class G40ExcelImportService : IG40ExcelImportService
    {
        /// <summary>
        /// Keys that link each parameter registered in CreateParameters to the column SetData reads
        /// back, so both places must use the same constant.
        /// </summary>
        private const string CustomsCostId = "customsCostId";
        private const string NetWeightId = "netWeightId";
        private const string NetWeightQuantityId = "netWeightQuantityId";
        private const string DocNumberId = "docNumberId";
        private const string DocCodeId = "docCodeId";
        private const string DocNameId = "docNameId";
        private const string DocDateId = "docDateId";
        private const string CodeCustomId = "codeCustomId";
        private const string CountryCustomId = "countryCustomId";
        private const string GoodNumberId = "goodNumberId";
        /// <summary>
        /// Unlike its neighbours, this value comes from nameof, so the key text is "TNVEDCodeId".
        /// </summary>
        private const string TNVEDCodeId = nameof(TNVEDCodeId);
        private const string IsCalculatableId = "isCalculatableId";
        private const string CustomMinusId = "customMinusId";
        private const string DopSostavId = "dopSostavId";
        private const string CurUSDId = "curUSDId";
        private const string CurEURId = "curEURId";
        private const string QuantityCountId = "quantityCountId";
        private const string QuantityCodeId = "quantityCodeId";
        private const string GoodDecscriptionId = "goodDecscriptionId";
        /// <summary>
        /// Accepted spellings for true, matched without regard to case. Input is normalized first,
        /// so " ДА " becomes "да" and matches.
        /// </summary>
        private static readonly HashSet<string> TrueBooleanLikeValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "истина", "1", "да", "true", "отмечен"
        };
        /// <summary>
        /// Accepted spellings for false. "не отмечен" holds an inner space, so normalization
        /// collapses repeated spaces before the lookup.
        /// </summary>
        private static readonly HashSet<string> FalseBooleanLikeValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ложь", "0", "нет", "false", "не отмечен"
        };

        /// <summary>
        /// Builds the column parameters, runs the import, and applies the result only when the
        /// provider reports success and returns data. Otherwise the g40 is left unchanged.
        /// </summary>
        public void ImportAndSet(G40 g40)
        {
            var parameters = CreateParameters(g40);
            if (ImportFromExcelProvider.TryImportFromExcel(parameters, out var returnData))
            {
                if (returnData is null)
                    return;
                
                // With this flag the rows go to the g40 of every good in the GTD, this one
                // included. If g40 does not sit under a GTDGoody inside a GTD, nothing is applied
                // at all, not even to this g40.
                if(returnData.IsAddImportedToAllGoods)
                {
                    var good = g40.MainObject as GTDGoody;
                    var gtd = good?.MainObject as GTD;
                    
                    if(gtd != null)
                    {
                        // The g40 list is collected before any SetData call, so every good is
                        // visited once.
                        var goods = gtd.Goodys.Select(g => g.g40).ToList();
                        foreach(var currentG40 in goods)
                            SetData(currentG40, returnData);
                    }
                }
                else
                    SetData(g40, returnData);
            }
        }

        /// <summary>
        /// Copies the imported rows into g40.List, after clearing it first when the import asks for
        /// that. Without the clear, the new rows are appended after the existing ones.
        /// </summary>
        private void SetData(G40 g40, ExcelImportReturnDataBuilder returnData)
        {
            try
            {
                if (returnData.IsClearOriginalList)
                    g40.List.Clear();

                // Each array holds one value per imported row. The loop below indexes all of them
                // up to RowsCount, so each array needs at least that many entries.
                var codeCustom = returnData.GetDataForParameter<string>(CodeCustomId).ToArray();
                var docDate = returnData.GetDataForParameter<DateTime>(DocDateId).ToArray();
                var docNumber = returnData.GetDataForParameter<string>(DocNumberId).ToArray();
                var goodNumber = returnData.GetDataForParameter<string>(GoodNumberId).ToArray();
                var customsCost = returnData.GetDataForParameter<decimal>(CustomsCostId).ToArray();
                var netWeight = returnData.GetDataForParameter<decimal>(NetWeightId).ToArray();
                var netWeightQuantity = returnData.GetDataForParameter<decimal>(NetWeightQuantityId).ToArray();
                var quantityCount = returnData.GetDataForParameter<decimal>(QuantityCountId).ToArray();
                var quantityCode = returnData.GetDataForParameter<string>(QuantityCodeId).ToArray();
                var docName = returnData.GetDataForParameter<string>(DocNameId).ToArray();
                var countryCustom = returnData.GetDataForParameter<string>(CountryCustomId).ToArray();
                var dopSostav = returnData.GetDataForParameter<string>(DopSostavId).ToArray();
                var docCode = returnData.GetDataForParameter<string>(DocCodeId).ToArray();
                var tnvedCode = returnData.GetDataForParameter<string>(TNVEDCodeId).ToArray();
                // The column is read as text and then converted. A value that cannot be parsed
                // becomes false rather than failing.
                var isCalculatable = returnData.GetDataForParameter<string>(IsCalculatableId)
                    .Select(ParseIsCalculatableValueOrDefault)
                    .ToArray();
                var customMinus = returnData.GetDataForParameter<decimal>(CustomMinusId).ToArray();
                var currencyUsd = returnData.GetDataForParameter<decimal>(CurUSDId).ToArray();
                var currencyEur = returnData.GetDataForParameter<decimal>(CurEURId).ToArray();
                var goodDescription = returnData.GetDataForParameter<string>(GoodDecscriptionId).ToArray();

                // The outer finally always calls EndLoad, even when a row throws partway through
                // the list.
                g40.BeginLoad();
                // The previous flag is saved so that it can be restored as it was instead of being
                // forced back on.
                var listChangedEventsFlag = g40.List.RaiseListChangedEvents;
                g40.List.RaiseListChangedEvents = false;
                try
                {
                    // For example, with RowsCount 3 the loop makes three DocG40 objects and uses
                    // index i = 0, 1 and 2 of every array.
                    for (var i = 0; i < returnData.RowsCount; i++)
                    {
                        // Each row object shares the owner of g40. Its own BeginLoad/EndLoad
                        // bracket covers all the property sets and the NDS default.
                        var docG40 = new DocG40(g40.MainObject);
                        docG40.BeginLoad();
                        try
                        {
                            docG40.CodeCustom = codeCustom[i];
                            docG40.DocDate = docDate[i];
                            docG40.DocNumber = docNumber[i];
                            docG40.GoodNumber = goodNumber[i];
                            // Money values keep 2 decimals and weights and counts keep 6.
                            // Math.Round on decimal rounds halves to even, so 12.345 becomes
                            // 12.34.
                            docG40.CustomsCost = Math.Round(customsCost[i], 2);
                            docG40.NetWeight = Math.Round(netWeight[i], 6);
                            docG40.NetWeightQuantity = Math.Round(netWeightQuantity[i], 6);
                            docG40.QuantityCount = Math.Round(quantityCount[i], 6);
                            docG40.QuantityCode = quantityCode[i];
                            docG40.DocName = docName[i];
                            // An empty or null country cell falls back to "KZ".
                            docG40.CountryCustom = string.IsNullOrEmpty(countryCustom[i])
                                ? "KZ"
                                : countryCustom[i];

                            docG40.DopSostav = dopSostav[i];
                            docG40.DocCode = docCode[i];
                            docG40.TNVEDCode = tnvedCode[i];
                            docG40.IsCalculatable = isCalculatable[i];
                            docG40.CustomMinus = Math.Round(customMinus[i], 2);
                            docG40.CurEUR = Math.Round(currencyEur[i], 2);
                            docG40.CurUSD = Math.Round(currencyUsd[i], 2);
                            docG40.GoodDecscription = goodDescription[i];

                            // Called after the other properties are set and before EndLoad, so the
                            // default rate is set while the object is still loading.
                            docG40.InitializeDefaultNdsRate();
                        }
                        finally
                        {
                            docG40.EndLoad();
                        }
                        // The row is added only after its EndLoad, so a row that throws during
                        // filling is never added.
                        g40.List.Add(docG40);
                    }
                }
                finally
                {
                    // Change notifications were off during the adds, so ResetBindings sends one
                    // refresh at the end, but only when notifications were on before.
                    g40.List.RaiseListChangedEvents = listChangedEventsFlag;
                    if (listChangedEventsFlag)
                        g40.List.ResetBindings();
                }
            }
            finally
            {
                g40.EndLoad();
            }
        }

        /// <summary>
        /// Maps a cell to a bool for SetData. An unrecognized value gives false; the validator
        /// below is what reports it as an error.
        /// </summary>
        private static bool ParseIsCalculatableValueOrDefault(string rawValue)
        {
            return TryParseIsCalculatableValue(rawValue, out var parsedValue)
                ? parsedValue
                : false;
        }

        /// <summary>
        /// Validator attached to the IsCalculatable column. It succeeds exactly when
        /// TryParseIsCalculatableValue succeeds, and otherwise returns the message listing the
        /// accepted pairs.
        /// </summary>
        private static ValidationResult ValidateIsCalculatableValue(string rawValue)
        {
            var isSuccess = TryParseIsCalculatableValue(rawValue, out _);
            return new ValidationResult
            {
                IsSuccess = isSuccess,
                ErrorMessage = isSuccess
                    ? null
                    : "Значение параметра 'Рассчитывать платеж в графе 47' должно быть бинарным: Истина/Ложь, 1/0, Да/Нет, true/false, Отмечен/Не отмечен"
            };
        }

        /// <summary>
        /// Rules: null is accepted as false, while an empty or whitespace-only string is rejected.
        /// Other text is normalized and looked up in the two sets. "Отмечен" gives true, "0" gives
        /// false, and "yes" fails.
        /// </summary>
        private static bool TryParseIsCalculatableValue(string rawValue, out bool parsedValue)
        {
            parsedValue = false;

            if (rawValue is null)
                return true;

            var normalizedValue = NormalizeBooleanLikeValue(rawValue);

            if (string.IsNullOrEmpty(normalizedValue))
                return false;

            if (TrueBooleanLikeValues.Contains(normalizedValue))
            {
                parsedValue = true;
                return true;
            }

            if (FalseBooleanLikeValues.Contains(normalizedValue))
            {
                parsedValue = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Trims the value, collapses runs of spaces and lowercases it with invariant rules.
        /// Whitespace-only input returns an empty string, which the caller treats as invalid.
        /// </summary>
        private static string NormalizeBooleanLikeValue(string rawValue)
        {
            if (string.IsNullOrWhiteSpace(rawValue))
                return string.Empty;

            var normalizedValue = rawValue.Trim();
            // A single Replace pass halves long runs, so the loop repeats until none remain. "a
            // b" becomes "a  b", then "a b".
            while (normalizedValue.Contains("  "))
                normalizedValue = normalizedValue.Replace("  ", " ");

            return normalizedValue.ToLowerInvariant();
        }

        /// <summary>
        /// Describes the importable columns. The defaults for document code and name come from the
        /// document-code dictionary valid on the declaration date.
        /// </summary>
        private ExcelImportParametersBuilder CreateParameters(G40 g40)
        {
            var gtdDateDoc = GTDService.GetDocumentDate(g40);
            // The dictionary is fetched by number and date and cast with as, so the lookups below
            // expect it to be a sprDocumentCode.
            var docCodeService = Dictionarys.GetDictionary(33, gtdDateDoc) as sprDocumentCode;
            // The default code and name are taken from the entry "09035". They are replaced by
            // entry "09037" when the parent GTD has g7 equal to "ВДТ".
            var docsCode09035 = docCodeService.GetDocumentCodeByCode("09035");

            var docCodeDefault = docsCode09035.Code;
            var docNameDefault = docsCode09035.Name;

            if ((g40.MainObject.MainObject is GTD gtd) && (gtd.g7 == "ВДТ"))
            {
                var docsCode09037 = docCodeService.GetDocumentCodeByCode("09037");
                docCodeDefault = docsCode09037.Code;
                docNameDefault = docsCode09037.Name;
            }

            // Each AddParameter takes the key, a caption, a default value and, for most columns, a
            // validator. Text columns are capped in length, for example the customs code at 8
            // characters and the goods description at 1000. Numeric columns may not be negative. A
            // failed validator sets only ErrorMessage. The TNVED code and both rate columns have
            // no check. DocDate defaults to the moment the parameters are built. IsCalculatable
            // defaults to bool.FalseString, which normalizes to "false" and parses as false.
            var parameterBuilder = ExcelImportParametersBuilder.Init()
                .AddParameter<string>(CodeCustomId, "Код таможни", string.Empty,
                    value => (value.Length <= 8)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения кода таможни {value} не должна превышать 8 знаков" })
                .AddParameter<DateTime>(DocDateId, "Дата документа", DateTime.Now)
                .AddParameter<string>(DocNumberId, "Номер документа", string.Empty,
                    value => (value.Length <= 7)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения номера документа {value} не должна превышать 7 знаков" })
                .AddParameter<string>(GoodNumberId, "Номер товара", string.Empty,
                    value => (value.Length <= 3)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения номера товара {value} не должна превышать 3 знаков" })
                .AddParameter<decimal>(CustomsCostId, "Таможенная стоимость", decimal.Zero,
                    value => (value >= 0) ? new ValidationResult() { IsSuccess = true }
                    : new ValidationResult()
                    { ErrorMessage = $"Значение таможенной стоимости {value} не может быть отрицательным" })
                .AddParameter<decimal>(NetWeightId, "Масса нетто (гр. 38)", decimal.Zero,
                    value => (value >= 0)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Значение массы нетто (гр. 38) {value} не может быть отрицательным" })
                .AddParameter<decimal>(NetWeightQuantityId, "Масса нетто", decimal.Zero,
                    value => (value >= 0) ? new ValidationResult() { IsSuccess = true }
                    : new ValidationResult()
                    { ErrorMessage = $"Значение массы нетто {value} не может быть отрицательным" })
                .AddParameter<decimal>(QuantityCountId, "Количество товаров", decimal.Zero,
                    value => (value >= 0)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Значение количества товаров {value} не может быть отрицательным" })
                .AddParameter<string>(QuantityCodeId, "Код ед. изм", string.Empty,
                    value => (value.Length <= 3)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения кода ед. изм. {value} не должна превышать 3 знаков" })
                .AddParameter<string>(DocNameId, "Наименование документа", docNameDefault, value => (value.Length <= 250)
                    ? new ValidationResult() { IsSuccess = true }
                    : new ValidationResult()
                    { ErrorMessage = $"Длина значения наименования документа {value} не должна превышать 250 знаков" })
                .AddParameter<string>(CountryCustomId, "Страна таможни", string.Empty,
                    value => (value.Length <= 2)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения страны таможни {value} не должна превышать 2 знаков" })
                .AddParameter<string>(DopSostavId, "Доп.идентификатор", string.Empty,
                    value => (value.Length <= 9)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения доп.идентификатора {value} не должна превышать 9 знаков" })
                .AddParameter<string>(DocCodeId, "Вид документа", docCodeDefault,
                    value => (value.Length <= 5)
                        ? new ValidationResult() { IsSuccess = true }
                        : new ValidationResult()
                        { ErrorMessage = $"Длина значения вида документа {value} не должна превышать 5 знаков" })
                .AddParameter<string>(TNVEDCodeId, "Код ТНВЭД (СТЗ)", string.Empty)
                .AddParameter<string>(IsCalculatableId,
                    "Рассчитывать платеж в графе 47",
                    bool.FalseString,
                    ValidateIsCalculatableValue)
                .AddParameter<decimal>(CustomMinusId, "Cтоимость для списания", decimal.Zero,
                    value => (value >= 0) ? new ValidationResult() { IsSuccess = true }
                    : new ValidationResult()
                    { ErrorMessage = $"Значение стоимости для списания {value} не может быть отрицательным" })
                .AddParameter<decimal>(CurUSDId, "Курс USD", decimal.Zero)
                .AddParameter<decimal>(CurEURId, "Курс EUR", decimal.Zero)
                .AddParameter<string>(GoodDecscriptionId, "Наименование товара", string.Empty,
                    value => (value.Length <= 1000) ? new ValidationResult() { IsSuccess = true }
                    : new ValidationResult()
                    { ErrorMessage = $"Длина значения наименования товара {value} не должна превышать 1000 знаков" });

            return parameterBuilder;
        }
    }
}
