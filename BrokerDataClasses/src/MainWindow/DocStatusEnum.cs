namespace BrokerDataClasses
{
    /// <summary>
    /// Состояние декларации в базе (GTD.Status, DocData.Status): в работе (новая или копия) или «В реестре» (номер присвоен).
    /// </summary>
    public enum DocStatusEnum
    {
        InWork = 1,
        InRegistry = 2
    }
}
