namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Чей документ корректирует КДТ (колонка OwnerType таблицы KDT): Broker - декларация этой программы
    /// (OwnerType.Declaration).
    /// </summary>
    public enum KDTOwner
    {
        None = OwnerType.None,
        Broker = OwnerType.Declaration
    }
}
