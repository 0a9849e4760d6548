namespace BrokerDataClasses
{
    /// <summary>
    /// Вид строки графы 47.
    /// </summary>
    public enum G47ItemType
    {
        Regular,
        RaschetItem,
    }
}
