namespace BrokerDataClasses
{
    /// <summary>
    /// Номера справочников графы 31 ТД (контейнеры).
    /// </summary>
    public static class DictTypes
    {
        public const int ContainerTypes = (int)DictionarysID.sprContainerTypes_Blank;
    }
}
