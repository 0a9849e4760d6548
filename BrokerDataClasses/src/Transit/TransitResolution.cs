namespace BrokerDataClasses
{
    /// <summary>
    /// Решение, по которому заполнена транзитная декларация (колонка GTD.Resolution, TD.Resolution).
    /// </summary>
    public enum TransitResolution
    {
        Resolution1 = 1,
        Resolution2 = 2
    }
}
