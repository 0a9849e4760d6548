namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Режим справочника таможенных органов (второй аргумент GetDictionary): 570 - все таможенные органы.
    /// </summary>
    public enum DictionaryTypesModCustoms
    {
        sprCustoms = 570
    }
}
