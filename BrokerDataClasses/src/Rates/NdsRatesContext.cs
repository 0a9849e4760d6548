using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Entities;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ставки НДС по группам ТН ВЭД (базовые - группа "%" или пустая, пониженные - по документам графы 44), загруженные
    /// один раз из службы ставок каталога (AppData.RatesService.GetNDSRates) и хранимые для всех дат: смена даты меняет
    /// только дату, на которую выбираются базовые ставки (по их сроку действия).
    /// </summary>
    public static partial class NdsRatesContext
    {
        private const string BaseRateComment = "Базовая ставка НДС";

        private static List<RateInfo> _rates = new List<RateInfo>();

        private static DateTime _loadedDate;

        private static bool _isLoaded;

        /// <summary>
        /// Ставки добавлены в кэш не из каталога (AddRate): загрузка их не заменяет.
        /// </summary>
        private static bool _isTestRatesInjected;

        /// <summary>
        /// Загружает ставки из каталога, если они ещё не загружены (и не заданы AddRate), и запоминает дату (без времени).
        /// Загрузка на дату, уже запомненную до загрузки, список не меняет.
        /// </summary>
        public static void Load(DateTime date)
        {
            date = date.Date;
            if (!_isLoaded)
            {
                if (!_isTestRatesInjected && _loadedDate != date)
                {
                    _rates.Clear();
                    List<IRate> ndsRates = AppData.RatesService.GetNDSRates(date);
                    if (ndsRates != null && ndsRates.Count > 0)
                        _rates.AddRange(FromCatRates(ndsRates));
                }
                _isLoaded = true;
            }
            _loadedDate = date;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<RateInfo> FromCatRates(List<IRate> ndsRates)
        {
            sprCurrency currencies = (sprCurrency)AppData.Dictionarys.GetDictionary(DictionaryType.sprCurrency);
            sprUnits units = (sprUnits)AppData.Dictionarys.GetDictionary(DictionaryType.sprUnits);
            return new RateInfoFactory(currencies, units).FromCatRates(ndsRates.OfType<Rate>().ToList()).ToList();
        }

        /// <summary>
        /// Очищает кэш: следующая загрузка снова читает каталог.
        /// </summary>
        public static void Clear()
        {
            _rates.Clear();
            _loadedDate = DateTime.MinValue;
            _isLoaded = false;
            _isTestRatesInjected = false;
        }

        /// <summary>
        /// Добавляет ставку в кэш (загрузка из каталога её не заменит).
        /// </summary>
        public static void AddRate(RateInfo rate)
        {
            _rates.Add(rate);
            _isTestRatesInjected = true;
        }

        /// <summary>
        /// Ставки, которые дают коду ТН ВЭД документы с этими кодами: группа ставки - начало кода, не исключение, и ставка
        /// без документов или с одним из документов. Для пустого кода ставок нет.
        /// </summary>
        public static IReadOnlyList<RateInfo> GetRates(string tnved, IEnumerable<string> documentCodes)
        {
            if (string.IsNullOrEmpty(tnved))
                return new RateInfo[0];
            HashSet<string> docCodes = new HashSet<string>(documentCodes ?? Enumerable.Empty<string>());
            List<RateInfo> result = new List<RateInfo>();
            foreach (RateInfo rate in _rates)
            {
                if (!tnved.StartsWith(rate.GroupeCode ?? "", StringComparison.Ordinal) || rate.HasException != 0)
                    continue;
                string[] codes = rate.ReducedNdsDocCodesList;
                if (codes.Length > 0 && !codes.Any(docCodes.Contains))
                    continue;
                result.Add(rate);
            }
            return result;
        }

        /// <summary>
        /// Есть ли для кода и документов пониженная ставка (из GetRates - не базовая).
        /// </summary>
        public static bool HasReducedRate(string tnved, IEnumerable<string> documentCodes)
        {
            return GetRates(tnved, documentCodes).Any(r => !IsBaseGroup(r.GroupeCode));
        }

        /// <summary>
        /// Пониженная ставка кода для документов на дату (первая не базовая из GetRates); нет - null.
        /// </summary>
        public static RateInfo GetReducedRate(DateTime date, string tnved, IEnumerable<string> documentCodes)
        {
            Load(date);
            return GetRates(tnved, documentCodes).FirstOrDefault(r => !IsBaseGroup(r.GroupeCode));
        }

        /// <summary>
        /// Базовая ставка кода на дату загрузки: без документов, не исключение, действует на дату; из подходящих - с самой
        /// длинной группой ("%" и пустая - самые короткие), из равных - первая.
        /// </summary>
        public static RateInfo GetBaseRate(string tnved)
        {
            string code = (tnved ?? "").Trim();
            RateInfo result = null;
            int bestScore = -1;
            foreach (RateInfo rate in _rates)
            {
                if (rate.HasException != 0 || rate.ReducedNdsDocCodesList.Length != 0 || !IsActual(rate, _loadedDate))
                    continue;
                if (!IsBaseGroup(rate.GroupeCode) && !code.StartsWith(rate.GroupeCode, StringComparison.Ordinal))
                    continue;
                int score = IsBaseGroup(rate.GroupeCode) ? 0 : rate.GroupeCode.Length;
                if (score > bestScore)
                {
                    result = rate;
                    bestScore = score;
                }
            }
            if (result != null)
                result.Comment = BaseRateComment;
            return result;
        }

        public static RateInfo GetBaseRate(DateTime date, string tnved)
        {
            Load(date);
            return GetBaseRate(tnved);
        }

        /// <summary>
        /// Есть ли для кода ТН ВЭД ставки своей группы (не "%" и не пустой).
        /// </summary>
        public static bool HasRatesForTnved(string tnved)
        {
            if (string.IsNullOrEmpty(tnved))
                return false;
            return _rates.Any(r => r.HasException == 0 && !string.IsNullOrEmpty(r.GroupeCode) && tnved.StartsWith(r.GroupeCode, StringComparison.Ordinal));
        }

        public static bool HasRatesForTnved(DateTime date, string tnved)
        {
            Load(date);
            return HasRatesForTnved(tnved);
        }

        /// <summary>
        /// Подпись ставок, которые дают коду ТН ВЭД документы с этими кодами (группа|ставка|документы, по порядку строк):
        /// наборы документов с одной подписью дают одни ставки; без ставок - пусто.
        /// </summary>
        public static string GetRatesSignature(string tnved, IEnumerable<string> docCodes)
        {
            IReadOnlyList<RateInfo> rates = GetRates(tnved, docCodes);
            if (rates.Count == 0)
                return string.Empty;
            return string.Join("|", rates.Select(r => string.Format("{0}|{1}|{2}", r.GroupeCode, r.TaxAdvalor, r.ReducedNdsDocCodes)).OrderBy(v => v, StringComparer.Ordinal));
        }

        public static string GetRatesSignature(DateTime date, string tnved, string[] docCodes)
        {
            Load(date);
            return GetRatesSignature(tnved, docCodes);
        }

        private static bool IsBaseGroup(string groupeCode)
        {
            return string.IsNullOrEmpty(groupeCode) || groupeCode == "%";
        }

        /// <summary>
        /// Ставка действует на дату (DateTime.MinValue у даты или у границы - без ограничения).
        /// </summary>
        private static bool IsActual(RateInfo rate, DateTime date)
        {
            if (date == DateTime.MinValue)
                return true;
            return (rate.BeginDate == DateTime.MinValue || rate.BeginDate <= date) && (rate.EndDate == DateTime.MinValue || rate.EndDate >= date);
        }
    }
}
