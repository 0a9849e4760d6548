namespace BrokerDataClasses
{
    /// <summary>
    /// Язык справочников (номер языка, как langID в AppData.Dictionarys.GetDictionary).
    /// </summary>
    public enum eLang
    {
        RU = Sprav.LangRu
    }
}
