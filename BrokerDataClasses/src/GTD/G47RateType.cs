namespace BrokerDataClasses
{
    /// <summary>
    /// Источник ставки строки графы 47.
    /// </summary>
    public enum G47RateType
    {
        TNVED,
        TNVED40,
    }
}
