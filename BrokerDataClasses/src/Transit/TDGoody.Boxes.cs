namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графы товара ТД, которые правят редакторы граф (Broker.Transit.eG*).
    /// </summary>
    public partial class TDGoody
    {
        public TDGoody()
        {
            g31 = new G31 { MainObject = this };
        }

        /// <summary>Графа 31: описание товара.</summary>
        public G31 g31 { get; set; }
    }
}
