using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Последний выбранный справочник единиц измерения для каждого места выбора (ключ контекста,
    /// например "Gabarity"); пока выбора не было - ЕДВ ЕАЭС.
    /// </summary>
    public static class UnitDictionaryContext
    {
        private static readonly Dictionary<string, UnitDictionaryType> fTypes = new Dictionary<string, UnitDictionaryType>();

        public static void SetDictionaryType(string contextKey, UnitDictionaryType type)
        {
            fTypes[contextKey ?? string.Empty] = type;
        }

        public static UnitDictionaryType GetDictionaryType(string contextKey)
        {
            UnitDictionaryType type;
            return fTypes.TryGetValue(contextKey ?? string.Empty, out type) ? type : UnitDictionaryType.ЕДВ_ЕАЭС;
        }

        public static DictionarysID GetDictionaryID(string contextKey)
        {
            return GetDictionaryType(contextKey) == UnitDictionaryType.ЕДВ_ЕАЭС ? DictionarysID.ЕДВ_ЕАЭС : DictionarysID.ЕДИ;
        }
    }
}
