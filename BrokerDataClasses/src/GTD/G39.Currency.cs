namespace BrokerDataClasses
{
    public partial class G39
    {
        /// <summary>Валюта квоты (код и наименование) и остатки в валюте.</summary>
        public string CodeCurrency { get; set; }

        public string NameCurrency { get; set; }

        public decimal OstCurrency { get; set; }

        public decimal Rest4WriteoffCurrency { get; set; }
    }
}
