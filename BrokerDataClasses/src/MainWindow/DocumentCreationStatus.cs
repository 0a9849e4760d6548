namespace BrokerDataClasses.Service
{
    /// <summary>
    /// How the creation of a new declaration ended.
    /// </summary>
    public enum DocumentCreationStatus
    {
        Success,
        Cancelled,
        Failed
    }
}
