namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников ((int)RefType.X для AppData.Dictionarys.GetDictionary).
    /// </summary>
    public enum RefType
    {
        sprDocumentCode = DictionarysID.sprTypeDoc
    }
}
