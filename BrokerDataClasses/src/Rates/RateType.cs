namespace BrokerDataClasses
{
    /// <summary>
    /// Вид ставки для Rates.SelectRate.
    /// </summary>
    public enum RateType
    {
        SBOR,
        SborAutoIn
    }
}
