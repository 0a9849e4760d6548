namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников участника документа (AppData.Dictionarys.GetDictionary).
    /// </summary>
    public static class QueryConsts
    {
        /// <summary>Участники ВЭД (справочник, из которого заполняются участники и по России).</summary>
        public const int ParticipantsRU = (int)DictionarysID.sprParticipantsVED;

        public const int ForeignPersons = (int)DictionarysID.sprForeignPerson;

        public const int Filials = DictionaryID.Filials;

        public const int Kato = (int)DictionarysID.sprKato;

        public const int sprCategory = (int)DictionarysID.sprCategoryAll;

        public const int Lang = (int)DictionarysID.sprLang;
    }
}
