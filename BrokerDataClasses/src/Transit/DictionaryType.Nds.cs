namespace BrokerDataClasses
{
    public static partial class DictionaryType
    {
        /// <summary>Валюты (справочник sprCurrency).</summary>
        public const int sprCurrency = (int)DictionarysID.sprValuta;

        /// <summary>Единицы измерения (справочник sprUnits).</summary>
        public const int sprUnits = (int)DictionarysID.sprAbsizedTypes;
    }
}
