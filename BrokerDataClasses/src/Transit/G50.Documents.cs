namespace BrokerDataClasses.Transit
{
    public partial class G50
    {
        /// <summary>Текст графы 50: принципал (наименование и адрес); пока они не указаны - текст, введённый в поле графы.</summary>
        public string StringValue
        {
            get
            {
                string text = TDText.Join(Declarer.OrganizationName, TDText.Address(Declarer.Address));
                return string.IsNullOrEmpty(text) ? base.StringValue : text;
            }
            set { base.StringValue = value; }
        }

        /// <summary>Место (и дата), где принципал подписывает ТД.</summary>
        public string PlaceInfo { get; set; }
    }
}
