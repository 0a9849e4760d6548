namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Дополнительный код к коду ТН ВЭД товара (графа 33).
        /// </summary>
        public string TnvedDopCode { get; set; }
    }
}
