using System;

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

        /// <summary>Представление ТД: код железнодорожной станции, место и дата.</summary>
        public string RailwayStationCode { get; set; }

        public string ExecutionPlace { get; set; }

        public DateTime ExecutionDate { get; set; }

        /// <summary>Документ о полномочиях: наименование, дата, номер и дата окончания полномочий.</summary>
        public string DocumentName { get; set; }

        public DateTime DocumentDate { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime ComplationAuthorityDate { get; set; }
    }
}
