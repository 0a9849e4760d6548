namespace BrokerDataClasses
{
    /// <summary>
    /// Вид заявления: обычное или на товары.
    /// </summary>
    public enum StatementDocType
    {
        Usual,
        ТОВАРЫ
    }
}
