namespace BrokerDataClasses
{
    /// <summary>
    /// Вид КДТ (и РОП при ней): КДТ по порядку 1005 - вид по умолчанию, с ним открываются файлы.
    /// </summary>
    public enum KDTType
    {
        KDT1005 = 0,
        KDT = KDT1005
    }
}
