namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников участника ТД (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class Sprav
    {
        /// <summary>Участники ВЭД.</summary>
        public const int BranchActivity = DictionaryID.ParticipantsVED;

        /// <summary>Филиалы участника ВЭД.</summary>
        public const int Filials = DictionaryID.Filials;

        /// <summary>Язык справочника: русский.</summary>
        public const int LangRu = 570;

        public const int Kato = DictionaryID.Kato;

        /// <summary>Категории субъектов хозяйствования.</summary>
        public const int STU = DictionaryID.Kategorii;

        public const int Language = DictionaryID.Language;
    }
}
