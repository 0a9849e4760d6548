// Plain stand-in of the absent customs-payment engine: the catalogue of VAT rates is not read, Load
// fills the cache with nothing; the cache and the way a rate fits a code and documents are the context's own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public static partial class NdsRatesContext
    {
        private const string BaseRateComment = "Базовая ставка НДС";

        /// <summary>
        /// Ставки читаются один раз на все даты (до Clear); дата только запоминается: по ней отбираются
        /// действующие ставки. Ставки, внесённые AddRate до загрузки, остаются.
        /// </summary>
        public static void Load(DateTime date)
        {
            _isLoaded = true;
            _loadedDate = date.Date;
        }

        /// <summary>
        /// Сбрасывает кэш: ставок нет, следующий Load читает их заново.
        /// </summary>
        public static void Clear()
        {
            _rates.Clear();
            _loadedDate = DateTime.MinValue;
            _isLoaded = false;
        }

        public static void AddRate(RateInfo rate)
        {
            _rates.Add(rate);
        }

        /// <summary>
        /// Пониженные ставки для кода ТН ВЭД: код группы - начало кода, ставка не исключение, действует на дату
        /// загрузки и либо не требует документа, либо её документ есть среди кодов. Базовая ставка ("%") сюда не входит.
        /// </summary>
        public static List<RateInfo> GetRates(string tnved, string[] docCodes)
        {
            if (string.IsNullOrEmpty(tnved))
                return new List<RateInfo>();
            var codes = (docCodes ?? new string[0]).Where(c => c != null).Select(c => c.Trim()).ToList();
            return _rates.Where(r => !IsBaseRate(r) && r.HasException == 0 && IsActual(r)
                    && tnved.StartsWith(r.GroupeCode, StringComparison.Ordinal)
                    && (r.ReducedNdsDocCodesList.Length == 0 || r.ReducedNdsDocCodesList.Any(codes.Contains)))
                .ToList();
        }

        public static bool HasReducedRate(string tnved, string[] docCodes)
        {
            return GetRates(tnved, docCodes).Count > 0;
        }

        /// <summary>
        /// Базовая ставка НДС на дату (кэш загружается, если ещё не загружен).
        /// </summary>
        public static RateInfo GetBaseRate(DateTime date, string tnved)
        {
            Load(date);
            return GetBaseRate(tnved);
        }

        /// <summary>
        /// Базовая ставка НДС, действующая на дату загрузки (одна для любого кода), или null.
        /// </summary>
        public static RateInfo GetBaseRate(string tnved)
        {
            RateInfo rate = _rates.Where(r => IsBaseRate(r) && r.HasException == 0 && IsActual(r))
                .OrderByDescending(r => r.BeginDate).FirstOrDefault();
            if (rate == null)
                return null;
            return new RateInfo
            {
                ID = rate.ID,
                GroupeCode = rate.GroupeCode,
                PaymentCode = rate.PaymentCode,
                TaxAdvalor = rate.TaxAdvalor,
                BeginDate = rate.BeginDate,
                EndDate = rate.EndDate,
                Comment = BaseRateComment
            };
        }

        private static bool IsBaseRate(RateInfo rate)
        {
            return string.IsNullOrEmpty(rate.GroupeCode) || rate.GroupeCode == "%";
        }

        /// <summary>
        /// Ставка действует на дату загрузки (DateTime.MinValue у границы - без границы; без даты - любая).
        /// </summary>
        private static bool IsActual(RateInfo rate)
        {
            if (_loadedDate == DateTime.MinValue)
                return true;
            return (rate.BeginDate == DateTime.MinValue || rate.BeginDate <= _loadedDate)
                && (rate.EndDate == DateTime.MinValue || rate.EndDate >= _loadedDate);
        }
    }
}
