namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников, открываемых из окон граф.
    /// </summary>
    public static class SprTypes
    {
        public const int ContainerTypes = (int)DictionarysID.sprContainerTypes_Blank;

        public const int sprCurrency = (int)DictionarysID.sprValuta;
    }
}
