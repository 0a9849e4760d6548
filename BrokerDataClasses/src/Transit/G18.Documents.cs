using System.Linq;

namespace BrokerDataClasses.Transit
{
    public partial class G18
    {
        private string fCountryCode;

        /// <summary>Код страны регистрации, введённый в поле графы; пока его нет - страна (первого) транспортного средства.</summary>
        public string CountryCode
        {
            get { return fCountryCode ?? List.FirstOrDefault()?.Country.Code; }
            set { fCountryCode = value; }
        }
    }
}
