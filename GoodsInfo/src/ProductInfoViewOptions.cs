namespace GoodsInfo
{
    /// <summary>
    /// Что показывать в справке по товару.
    /// </summary>
    public class ProductInfoViewOptions
    {
        public string Title { get; set; }

        public bool ShowCountryOnInputData { get; set; }

        public bool ShowSbor { get; set; }

        public bool ShowMeras { get; set; }

        public bool ShowRates { get; set; }
    }
}
