/*
 * Updates a transport row's transport kind code or name from user input and keeps the other field
 * in step through dictionary 58. Validation only runs once the control is loaded and the
 * dictionaries are loaded. Until then the value is stored as typed. A value found in the
 * dictionary list fills both code and name. Otherwise the dictionary's Exec gets the row, and both
 * fields are cleared if it returns false.
 */
using System;
using BaseDict;
using BrokerDataClasses;

namespace Broker.Helpers
{
    public static class TrailerTransportHelper
    {
        /// <summary>
        /// Unchanged input returns at once, so setting the same code again never reaches the
        /// dictionary or clears the name.
        /// </summary>
        public static void ApplyTrailerCode(TransportMeans row, string newCode, bool needTrailerValidation, bool isControlLoaded)
        {
            if (row == null) return;
            if (row.TransportKindCode == newCode) return;

            if (!isControlLoaded)
            {
                // Контрол еще не загружен — просто сохраняем результат
                row.TransportKindCode = newCode;
                return;
            }

            // With dictionaries not loaded or validation turned off, the code is kept as typed;
            // only an empty code also clears the name.
            if (!AppData.Dictionarys.IsLoaded || !needTrailerValidation)
            {
                row.TransportKindCode = newCode;
                if (string.IsNullOrEmpty(newCode)) row.Type = string.Empty;
                return;
            }

            if (string.IsNullOrEmpty(newCode))
            {
                row.TransportKindCode = string.Empty;
                row.Type = string.Empty;
                return;
            }

            if (!AppData.Dictionarys.ExistDictionary(58))
            {
                row.TransportKindCode = newCode;
                return;
            }

            // The code match below is exact and case-sensitive. For example, "B1" does not match
            // "b1" and falls through to Exec.
            var dict = AppData.Dictionarys.GetDictionary(58, needTrailerValidation);
            var list = dict.List;
            bool found = false;

            foreach (BrokerDataClasses.Spr.sprTransportKindsRec item in list)
            {
                if (item.Code == newCode)
                {
                    row.TransportKindCode = item.Code;
                    row.Type = item.Name;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                if (!dict.Exec(row, null))
                {
                    row.TransportKindCode = string.Empty;
                    row.Type = string.Empty;
                }
            }
        }

        /// <summary>
        /// Mirrors ApplyTrailerCode but matches by name, ignoring case. Unlike the code path,
        /// turning validation off does not skip the lookup here; the flag is only passed to
        /// GetDictionary.
        /// </summary>
        public static void ApplyTrailerName(TransportMeans row, string newName, bool needTrailerValidation, bool isControlLoaded)
        {
            if (row == null) return;
            if (row.Type == newName) return;

            if (!isControlLoaded)
            {
                row.Type = newName;
                return;
            }

            if (!AppData.Dictionarys.IsLoaded)
            {
                row.Type = newName;
                return;
            }

            if (string.IsNullOrEmpty(newName))
            {
                row.Type = string.Empty;
                row.TransportKindCode = string.Empty;
                return;
            }

            if (!AppData.Dictionarys.ExistDictionary(58))
            {
                row.Type = newName;
                return;
            }

            var dict = AppData.Dictionarys.GetDictionary(58, needTrailerValidation);
            var list = dict.List;
            bool found = false;

            foreach (BrokerDataClasses.Spr.sprTransportKindsRec item in list)
            {
                // On a case-insensitive match the dictionary's own spelling replaces the typed
                // name, along with its code.
                if (string.Equals(item.Name, newName, StringComparison.OrdinalIgnoreCase))
                {
                    row.TransportKindCode = item.Code;
                    row.Type = item.Name;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                if (!dict.Exec(row, null))
                {
                    row.TransportKindCode = string.Empty;
                    row.Type = string.Empty;
                }
            }
        }
    }
}
