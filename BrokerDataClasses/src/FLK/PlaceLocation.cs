namespace BrokerDataClasses
{
    /// <summary>
    /// Где в документе находится место ошибки ФЛК.
    /// </summary>
    public enum PlaceLocation
    {
        Paper,
        Header,
        Mixed,
        BlockB,
        GTDIndex,
        GTDGoods
    }
}
