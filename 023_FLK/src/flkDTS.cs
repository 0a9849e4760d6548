/*
 * Runs field checks on two customs value declaration types and collects warnings in the inherited
 * Result list. Exec clears the list, then dispatches by runtime type: a DTS1 gets a box 5 check,
 * and a DTSout_CUType gets two box 8 checks on previous declaration data. Any other type yields an
 * empty list. Both box 8 checks first ask IsMethodCodeApplicable whether the valuation method
 * needs that data, and both build warnings through FlkResultCreation.
 */
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using System;
using System.Collections.Generic;

namespace FLK
{
    class flkDTS : BrokerDataClasses.BaseFLK
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public flkDTS()
            : base()
        {
            // Identifies this checker among the BaseFLK descendants; the KDT checker uses 1 and
            // the KTS checker 2.
            ID = 3;
        }

        /// <summary>
        /// Выполнить проверку
        /// </summary>
        /// <param name="obj">Обрабатываемый объект</param>
        public override List<FLKResult> Exec(object obj)
        {
            if (obj == null)
                throw new Exception("FLK.flkDTS.Exec: obj - не может быть null.");

            // Cleared before the type test, so an unsupported type returns an empty list rather
            // than the results of a previous call.
            Result.Clear();

            if (obj is DTS1)
            {
                CheckG5IsEmpty((DTS1)obj);
            }
            else if (obj is DTSout_CUType)
            {
                CheckG8PrevDTNumberFilled((DTSout_CUType)obj);
                CheckG6AndG8ForPrevDtNumberFilled((DTSout_CUType)obj);
            }

            return Result;
        }

        [FLKDescription("CheckG5IsEmpty", "Проверка на заполнение графы 5 ДТС", "Не заполнена 5 графа ДТС")]
        private void CheckG5IsEmpty(DTS1 dts)
        {
            if (dts != null)
            {
                // A warning is added only when the box 5 list has no entries; the contents of
                // existing entries are not examined.
                if (dts.G5.List.Count == 0)
                {
                    Result.Add(new FLKResult
                    {
                        Status = FLKStatus.Warning,
                        ErrorType = FLKErrorType.Error,
                        Description = "Не заполнена 5 графа ДТС",
                        PlaceLocation = PlaceLocation.Header,
                        GraphName = ""
                    });
                }
            }
        }

        [FLKDescription("CheckG8PrevDTNumberFilled", "Проверка заполнения Рег.номера прошлой ДТ в графе 8 ДТС-2 при методах 2/3/6(на 2/3)", "В 8 графе ДТС-2 не заполнен Рег. номер прошлой ДТ")]
        private void CheckG8PrevDTNumberFilled(DTSout_CUType dts)
        {
            if (dts == null)
                return;
            if (!IsMethodCodeApplicable(dts.CustomsCostMethodCode, dts.BaseMethodCode))
                return;
            // A missing or empty list is reported at once, with the same message used for an
            // incomplete row.
            if ((dts.G8 == null) || (dts.G8.List == null) || (dts.G8.List.Count == 0))
            {
                Result.Add(FlkResultCreation("В 8 графе ДТС-2 не заполнен Рег. номер прошлой ДТ"));
                return;
            }

            // Stays false while every row is null or empty; the test after the loop turns that
            // case into a warning.
            var anyRowFilled = false;
            foreach (var graph8Item in dts.G8.List)
            {
                // Null or empty rows are skipped here; a list made only of empty rows is
                // reported after the loop.
                if ((graph8Item == null) || (graph8Item.IsEmpty()))
                    continue;
                anyRowFilled = true;
                // A filled row needs all three parts of the previous registration number: post,
                // date and registration id, where an unset date equals DateTime.MinValue. The
                // first row missing any part adds one warning and ends the loop, so this method
                // adds at most one warning. Example: rows [empty, complete, date missing] give a
                // single warning, raised at the third row.
                var prevDocPostIsEmpty = String.IsNullOrWhiteSpace(graph8Item.PrevDocPost);
                var prevDocDateIsEmpty = (graph8Item.PrevDocDate == DateTime.MinValue);
                var prevDocRegIdIsEmpty = String.IsNullOrWhiteSpace(graph8Item.PrevDocRegId);
                if (prevDocPostIsEmpty || prevDocDateIsEmpty || prevDocRegIdIsEmpty)
                {
                    Result.Add(FlkResultCreation("В 8 графе ДТС-2 не заполнен Рег. номер прошлой ДТ"));
                    break;
                }
            }
            if (!anyRowFilled)
                Result.Add(FlkResultCreation("В 8 графе ДТС-2 не заполнен Рег. номер прошлой ДТ"));
        }

        [FLKDescription("CheckG6AndG8ForPrevDtNumberFilled", "Проверка заполнения номера товара прошлой ДТ в графе 8 ДТС-2 при методах 2/3/6(на 2/3)", "В графе 8 ДТС-2 для товара не заполнен номер товара прошлой ДТ")]
        private void CheckG6AndG8ForPrevDtNumberFilled(DTSout_CUType dts)
        {
            if (dts == null)
                return;
            if (!IsMethodCodeApplicable(dts.CustomsCostMethodCode, dts.BaseMethodCode))
                return;
            // Unlike the previous check, a null list adds nothing here; that case is reported by
            // CheckG8PrevDTNumberFilled.
            if ((dts.G8 == null) || (dts.G8.List == null))
                return;

            for (var i = 0; i < dts.G8.List.Count; i++)
            {
                var graph8Item = dts.G8.List[i];
                if ((graph8Item == null) || (graph8Item.IsEmpty()))
                    continue;

                var prevDtGoodValIsEmpty = String.IsNullOrWhiteSpace(graph8Item.PrevDTGoodVal);
                var prevDocPostIsEmpty = String.IsNullOrWhiteSpace(graph8Item.PrevDocPost);
                // Each row with a filled post but a blank goods number gets its own warning, so
                // several rows can be reported. The number shown is i + 1, the row's position
                // counting skipped rows: a row at index 2 is reported as item 3.
                if (prevDtGoodValIsEmpty && !prevDocPostIsEmpty)
                    Result.Add(FlkResultCreation($"В графе 8 ДТС-2 для товара {i + 1} не заполнен \"Номер товара прошлой ДТ\""));
            }
        }

        /// <summary>
        /// True for method codes 2 and 3, and for method 6 only when the base method is 2 or 3.
        /// Example: ("6", "3") gives true; ("6", "1") and ("1", "2") give false. A null code
        /// matches none of the literals.
        /// </summary>
        private bool IsMethodCodeApplicable(String customCostMethodCode, String baseMethodCode)
        {
            return ((customCostMethodCode == "2")
                || (customCostMethodCode == "3")
                || ((customCostMethodCode == "6") && ((baseMethodCode == "2") || (baseMethodCode == "3"))));
        }

        /// <summary>
        /// Builds the shared box 8 warning (Warning status, Error type, header placement, GraphName
        /// "8"); only the text differs between callers.
        /// </summary>
        private FLKResult FlkResultCreation(String description)
        {
            return new FLKResult
            {
                Status = FLKStatus.Warning,
                ErrorType = FLKErrorType.Error,
                Description = description,
                PlaceLocation = PlaceLocation.Header,
                GraphName = "8"
            };
        }
    }
}
