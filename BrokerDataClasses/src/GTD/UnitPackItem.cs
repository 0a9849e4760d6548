namespace BrokerDataClasses
{
    /// <summary>
    /// Код вида упаковки в списке окна выбора упаковки.
    /// </summary>
    public class UnitPackItem
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
