namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников граф ТД (AppData.Dictionarys.GetDictionary((int)Refs.R.X)).
    /// </summary>
    public static class Refs
    {
        public enum R
        {
            ForeignPersons = DictionarysID.sprForeignPerson,
            Lang = DictionarysID.sprLang
        }
    }
}
