namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Графа 21: транспортное средство на границе.
        /// </summary>
        public G18 g21 { get; set; } = new G18();

        /// <summary>
        /// Графа 17: страна назначения.
        /// </summary>
        public CodeInfo g17 { get; set; } = new CodeInfo();

        /// <summary>
        /// Графа 11: торгующая страна.
        /// </summary>
        public CodeInfo g11 { get; set; } = new CodeInfo();

        /// <summary>
        /// Графа 23: курс валюты.
        /// </summary>
        public decimal g23 { get; set; }
    }
}
