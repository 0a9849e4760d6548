namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Графа 22: валюта и общая фактурная стоимость.
        /// </summary>
        public G22 G22 { get; set; } = new G22();
    }
}
