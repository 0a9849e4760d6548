namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Номера справочников, которые открывают окна ДТС.
    /// </summary>
    public enum DataType
    {
        /// <summary>Валюты.</summary>
        DC_Currency = DictionarysID.sprValuta
    }
}
