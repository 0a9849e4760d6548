using System;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 9 ТД (решение 2): таможенный представитель - номер в реестре и договор с ним.
    /// </summary>
    public class G9 : SaveObject
    {
        /// <summary>Номер свидетельства о включении в реестр таможенных представителей.</summary>
        public string ReestrDocNumber { get; set; }

        public string RepresentativeContractDocNumber { get; set; }

        public DateTime RepresentativeContractDocDate { get; set; }

        /// <summary>Графа одной строкой для формы.</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = TDText.Join(ReestrDocNumber, RepresentativeContractDocNumber,
                RepresentativeContractDocDate == DateTime.MinValue ? null : RepresentativeContractDocDate.ToString("dd.MM.yyyy"));
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
