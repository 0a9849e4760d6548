using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class Declarant
    {
        /// <summary>
        /// Страна регистрации участника книжки МДП положением в списке стран: 0 - Казахстан, 1 - Россия,
        /// 2 - Беларусь. Это нумерация его номеров (ITN.CountryProgram): российские ИНН и КПП - ITN.RuIIN
        /// и ITN.KPP, белорусский УНП - ITN.BIN.
        /// </summary>
        [XmlIgnore]
        public int IndexCountry
        {
            get
            {
                switch (ITN.CountryProgram)
                {
                    case CountryProgram.Russian:
                        return 1;
                    case CountryProgram.Belarus:
                        return 2;
                    default:
                        return 0;
                }
            }
            set
            {
                ITN.CountryProgram = value == 1 ? CountryProgram.Russian : value == 2 ? CountryProgram.Belarus : CountryProgram.Kazakhstan;
            }
        }

        /// <summary>
        /// ОГРН российского участника.
        /// </summary>
        public string OGRN { get; set; }

        /// <summary>
        /// Идентификационный номер белорусского участника (физического лица).
        /// </summary>
        public string RBIdentificationNumber { get; set; }
    }
}
