namespace BrokerDataClasses
{
    /// <summary>
    /// Вид документа-владельца ДТС, КТС, КДТ и РОП (столбцы Owner/OwnerType): 1 - декларация на товары.
    /// </summary>
    public enum OwnerType
    {
        None = 0,
        Declaration = 1
    }
}
