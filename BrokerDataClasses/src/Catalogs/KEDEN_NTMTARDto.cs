namespace BrokerDataClasses
{
    /// <summary>
    /// Мера нетарифного регулирования для кода ТН ВЭД: код меры, процедуры графы 37 (через запятую), категория.
    /// </summary>
    public class KEDEN_NTMTARDto
    {
        public string NTM_COD { get; set; }

        public string B37 { get; set; }

        public string NTM_CAT { get; set; }
    }
}
