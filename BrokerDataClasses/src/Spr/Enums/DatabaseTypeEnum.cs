namespace BrokerDataClasses.Spr.Enums
{
    /// <summary>
    /// Где лежит запись справочника: в базе программы (Application) или только у пользователя
    /// (Local, в таблице её ещё нет).
    /// </summary>
    public enum DatabaseTypeEnum
    {
        Application,
        Local
    }
}
