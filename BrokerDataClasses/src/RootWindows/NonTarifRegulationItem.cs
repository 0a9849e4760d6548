namespace BrokerDataClasses
{
    /// <summary>
    /// Мера нетарифного регулирования: наименование меры и документа (акта), который её вводит.
    /// </summary>
    public class NonTarifRegulationItem
    {
        public string MeraName { get; set; }

        public string ActName { get; set; }
    }
}
