namespace BrokerDataClasses
{
    /// <summary>
    /// Условная цена товара из справочника цен: цена за единицу измерения.
    /// </summary>
    public class UslPrice
    {
        public string TnvedCode { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        public double Price { get; set; }

        public string UnitCode { get; set; }

        public string UnitName { get; set; }

        /// <summary>
        /// Строка списка условных цен: наименование, цена и единица.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1:0.##} за {2}", Name, Price, string.IsNullOrEmpty(UnitName) ? UnitCode : UnitName);
        }
    }
}
