/*
 * Predicts the NDS rate a GTDGoody should end up with, so a test can compare that prediction with
 * what the goods object computes itself. A nested static cache, ReducedNdsRatesContextFromCommit,
 * holds RateInfo entries and the day they belong to. SetupRates fills the cache directly and
 * stamps the day, so a later Load for that same day keeps the injected entries instead of asking
 * AppData.RatesService. PredictSelectedNds then picks a base rate by longest GroupeCode prefix,
 * may swap it for a custom percentage, gathers the matching reduced rates and lets
 * Rates.ChooseRate decide.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Entities;
using Core;

namespace DocumentsTest.G47
{
    internal static class LegacyProductionNdsBaseline
    {
        /// <summary>
        /// GetDefaultNds compares against this boundary, and a date equal to it already gets the
        /// higher rate.
        /// </summary>
        private static readonly DateTime NdsChangeDate = new DateTime(2026, 1, 1);

        public static decimal GetDefaultNds(DateTime date)
        {
            // The time of day is part of the comparison, so any moment before midnight of the
            // change day still yields 12.
            return date >= NdsChangeDate ? 16m : 12m;
        }

        /// <summary>
        /// Replaces the cache contents and marks it loaded for date's day, so a later Load(date)
        /// keeps these entries. A null sequence leaves the cache empty but still stamped.
        /// </summary>
        public static void SetupRates(DateTime date, IEnumerable<RateInfo> rates)
        {
            ReducedNdsRatesContextFromCommit.Clear();

            foreach (var rate in rates ?? Enumerable.Empty<RateInfo>())
            {
                // Each stored entry is a new object, so the later TRStr and Comment writes made in
                // PredictSelectedNds and GetBaseRate never reach the caller's instances.
                ReducedNdsRatesContextFromCommit.AddRate(CloneRate(rate));
            }

            ReducedNdsRatesContextFromCommit.SetLoadedDateForTests(date);
        }

        /// <summary>
        /// Returns SelectedNDS untouched unless the goody is loaded and its MainObject is a GTD
        /// with AutoCalcG47 on and an import direction. Worked case inside the rate branch: an
        /// empty g33, no custom NDS and one '%' rate of 16 give base rate 16 and no reduced rates,
        /// so the result is 16.
        /// </summary>
        public static decimal PredictSelectedNds(
            GTDGoody goody,
            DateTime calculatedate,
            bool useCustomNds,
            decimal customNds,
            sprCurrency sprCurrency,
            sprUnits sprUnits)
        {
            var selectedNDS = goody.SelectedNDS;

            if (!goody.IsLoaded)
                return selectedNDS;

            var gtd = goody.MainObject as GTD;
            // When MainObject is not a GTD, gtd is null: null == false is false, but null !=
            // Import is true, so the method still returns early.
            if (gtd?.AutoCalcG47 == false || gtd?.Regime?.Direction != Direction.Import)
                return selectedNDS;

            if (useCustomNds)
            {
                selectedNDS = customNds;
            }

            // Both operands of the non-short-circuit | are evaluated. The branch runs when
            // ShouldUseG40NdsRate returns false or sets g40NdsFlag.
            if (!goody.ShouldUseG40NdsRate(out var g40NdsFlag) | g40NdsFlag)
            {
                // The cache reloads only when the day differs from the cached day, so rates
                // injected by SetupRates for this day survive.
                ReducedNdsRatesContextFromCommit.Load(calculatedate);

                var baseRate = ReducedNdsRatesContextFromCommit.GetBaseRate(goody.g33);
                var defaultRate = baseRate;

                // A custom percentage that differs from the base becomes a synthetic rate with no
                // document codes. With base 16 and custom 12 it keeps the base GroupeCode and gets
                // TaxAdvalor 12 and a new ID. Without a base rate its GroupeCode becomes '%'.
                if (useCustomNds && (baseRate == null || baseRate.TaxAdvalor != customNds))
                {
                    defaultRate = new RateInfo();

                    if (baseRate != null)
                    {
                        defaultRate.Assign(baseRate);
                    }

                    defaultRate.ID = Guid.NewGuid();
                    defaultRate.GroupeCode = baseRate?.GroupeCode ?? "%";
                    defaultRate.TaxAdvalor = customNds;
                    defaultRate.Comment = "Базовая ставка НДС";
                    defaultRate.HasException = 0;
                    defaultRate.ReducedNdsDocCodes = null;
                    defaultRate.TRStr = Rates.GetRateString(defaultRate, sprCurrency, sprUnits);
                }

                // defaultRate is null only when there is neither a base rate nor a custom NDS, and
                // then the earlier value stays.
                if (defaultRate != null)
                {
                    selectedNDS = defaultRate.TaxAdvalor;
                }

                // A null g44 or List gives an empty array, so GetRates returns only rates that
                // require no documents.
                var documentCodes = goody.g44 != null
                    ? goody.g44.List?.Select(d => d.DocumentCode).Where(code => !string.IsNullOrEmpty(code)).ToArray()
                    : null;

                if (documentCodes == null)
                    documentCodes = Array.Empty<string>();

                // The rates go into a new list so the default rate can be appended to it without
                // changing the cache.
                var rates = new List<RateInfo>(ReducedNdsRatesContextFromCommit.GetRates(goody.g33, documentCodes));

                // With no matches, for example an empty g33, ChooseRate is skipped and the default
                // rate stands.
                if (rates.Count > 0)
                {
                    // The default is appended only when no rate without document codes already has
                    // the same percentage. A '%' base rate fails GetRates' StartsWith for ordinary
                    // codes, so it usually arrives here.
                    if (defaultRate != null && !rates.Any(r =>
                        r.ReducedNdsDocCodesList.Length == 0 && r.TaxAdvalor == defaultRate.TaxAdvalor))
                    {
                        rates.Add(defaultRate);
                    }

                    foreach (var rate in rates)
                    {
                        // Only empty strings are filled in, and each write changes the cached
                        // object itself.
                        if (string.IsNullOrEmpty(rate.TRStr))
                        {
                            rate.TRStr = Rates.GetRateString(rate, sprCurrency, sprUnits);
                        }
                    }

                    var chosenRate = Rates.ChooseRate(
                        goody,
                        goody.GoodyNum,
                        RateType.Duty,
                        goody.g33,
                        calculatedate,
                        goody.g34.Code,
                        Guid.Empty,
                        new BindingList<RateInfo>(rates),
                        -1,
                        string.Empty,
                        string.Empty,
                        documentCodes);
                    // A null choice falls back to the default rate and, failing that, to the
                    // earlier value.
                    if (chosenRate != null)
                    {
                        selectedNDS = chosenRate.TaxAdvalor;
                    }
                    else if (defaultRate != null)
                    {
                        selectedNDS = defaultRate.TaxAdvalor;
                    }
                }
            }

            return selectedNDS;
        }

        /// <summary>
        /// Returns null for null. Otherwise it returns a new RateInfo filled through Assign, never
        /// the source instance.
        /// </summary>
        public static RateInfo CloneRate(RateInfo source)
        {
            if (source == null)
                return null;

            var clone = new RateInfo();
            clone.Assign(source);
            return clone;
        }

        /// <summary>
        /// These two static fields are shared by every caller without locking, so a test must reset
        /// them through Clear or SetupRates.
        /// </summary>
        public static class ReducedNdsRatesContextFromCommit
        {
            private static readonly List<RateInfo> _rates = new List<RateInfo>();
            private static DateTime _loadedDate;

            public static void Load(DateTime date)
            {
                // Only the calendar day counts, so two times on the same day share one load.
                date = date.Date;
                if (_loadedDate != date)
                {
                    _loadedDate = date;
                    _rates.Clear();
                    var ndsRates = AppData.RatesService.GetNDSRates(date);
                    // A null or empty service result still records the day, so the cache stays
                    // empty for that day until Clear is called or another day is requested.
                    if (ndsRates != null && ndsRates.Count > 0)
                    {
                        sprCurrency currencies = (sprCurrency)AppData.Dictionarys.GetDictionary((int)DictionaryType.sprCurrency);
                        sprUnits units = (sprUnits)AppData.Dictionarys.GetDictionary((int)DictionaryType.sprUnits);
                        var factory = new RateInfoFactory(currencies, units);
                        // OfType drops any element that is not a Rate.
                        _rates.AddRange(factory.FromCatRates(ndsRates.OfType<Rate>().ToList()));
                    }
                }
            }

            public static void Clear()
            {
                _rates.Clear();
                // With MinValue as the loaded date, the next Load for any real day fetches again.
                _loadedDate = DateTime.MinValue;
            }

            public static void AddRate(RateInfo rate)
            {
                _rates.Add(rate);
            }

            public static void SetLoadedDateForTests(DateTime date)
            {
                _loadedDate = date.Date;
            }

            /// <summary>
            /// Keeps each non-exception rate whose GroupeCode is a prefix of tnved, provided its
            /// code list is empty or shares a code with documentCodes. For tnved '8703' with rates
            /// '87' (no codes) and '8703' (needs X), documents {X} give both and {} gives only
            /// '87'.
            /// </summary>
            public static IReadOnlyList<RateInfo> GetRates(string tnved, IEnumerable<string> documentCodes)
            {
                if (string.IsNullOrEmpty(tnved))
                    return Array.Empty<RateInfo>();

                var docCodesSet = new HashSet<string>(documentCodes ?? Enumerable.Empty<string>());
                var result = new List<RateInfo>();

                foreach (var rate in _rates)
                {
                    if (tnved.StartsWith(rate.GroupeCode ?? "") && rate.HasException == 0)
                    {
                        var codesArray = rate.ReducedNdsDocCodesList;

                        // Если ставка требует конкретные документы, проверяем совпадение
                        if (codesArray.Length > 0 && !codesArray.Any(docCodesSet.Contains))
                            continue;

                        result.Add(rate);
                    }
                }
                return result;
            }

            /// <summary>
            /// Picks the most specific rate without exceptions or document codes. '%' or an empty
            /// code scores 0, any other matching prefix scores its length, and only a strictly
            /// higher score replaces the current pick, so ties keep list order. For '87031' among
            /// '%', '87' and '8703', '8703' wins with score 4. A blank tnved matches only the
            /// catch-all codes.
            /// </summary>
            public static RateInfo GetBaseRate(string tnved)
            {
                var normalizedTnved = (tnved ?? "").Trim();
                RateInfo result = null;
                int bestScore = -1;

                foreach (var rate in _rates)
                {
                    if (rate.HasException != 0)
                        continue;

                    if (rate.ReducedNdsDocCodesList.Length != 0)
                        continue;

                    var groupeCode = rate.GroupeCode;
                    if (!IsBaseRateMatch(normalizedTnved, groupeCode))
                        continue;

                    var score = string.IsNullOrEmpty(groupeCode) || groupeCode == "%" ? 0 : groupeCode.Length;

                    if (score > bestScore)
                    {
                        result = rate;
                        bestScore = score;
                    }
                }

                if (result != null)
                {
                    // This overwrites the comment on the cached object itself.
                    result.Comment = "Базовая ставка НДС";
                }

                return result;
            }

            /// <summary>
            /// Unlike GetRates, this skips null or empty GroupeCode and compares ordinally, so a
            /// '%' rate matches only a code that starts with '%'.
            /// </summary>
            public static bool HasRatesForTnved(string tnved)
            {
                if (string.IsNullOrEmpty(tnved))
                    return false;

                return _rates.Any(rate =>
                    rate.HasException == 0 &&
                    !string.IsNullOrEmpty(rate.GroupeCode) &&
                    tnved.StartsWith(rate.GroupeCode, StringComparison.Ordinal));
            }

            /// <summary>
            /// Each matching rate becomes 'GroupeCode|TaxAdvalor|ReducedNdsDocCodes'; the pieces
            /// are sorted ordinally and joined with '|', so the result does not depend on list
            /// order. No matches give an empty string.
            /// </summary>
            public static string GetRatesSignature(string tnved, IEnumerable<string> documentCodes)
            {
                var rates = GetRates(tnved, documentCodes);
                if (rates.Count == 0)
                    return string.Empty;

                return string.Join(
                    "|",
                    rates
                        .Select(rate => string.Format(
                            "{0}|{1}|{2}",
                            rate.GroupeCode,
                            rate.TaxAdvalor,
                            rate.ReducedNdsDocCodes))
                        .OrderBy(value => value, StringComparer.Ordinal));
            }

            /// <summary>
            /// '%' and a null or empty code match any tnved, including an empty one.
            /// </summary>
            private static bool IsBaseRateMatch(string tnved, string groupeCode)
            {
                if (string.IsNullOrEmpty(groupeCode) || groupeCode == "%")
                    return true;

                return tnved.StartsWith(groupeCode, StringComparison.Ordinal);
            }
        }
    }
}
