namespace BrokerDataClasses
{
    /// <summary>
    /// Состояние декларации (GTD.Status): сформирована — номер присвоен, документ в реестре (2).
    /// </summary>
    public enum GTDStatus
    {
        Prepared = 2
    }
}
