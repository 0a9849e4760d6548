using System;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 53 ТД: таможенный орган и страна назначения; площадка уполномоченного
    /// экономического оператора (УЭО).
    /// </summary>
    public class G53 : SaveObject
    {
        public G53()
        {
            AdressYEO = new Address(this);
        }

        /// <summary>Код таможенного органа.</summary>
        public string Code { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        /// <summary>Буквенный код страны (2 знака).</summary>
        public string CountryCodeLat2 { get; set; }

        /// <summary>Номер зоны таможенного контроля УЭО.</summary>
        public string NumCustomControl_YEO { get; set; }

        public string NameDocYEO { get; set; }

        public string NumDocYEO { get; set; }

        public DateTime DateYEO { get; set; }

        public Address AdressYEO { get; set; }

        /// <summary>Графа одной строкой для формы.</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = TDText.Join(Code, Name, CountryCode);
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
