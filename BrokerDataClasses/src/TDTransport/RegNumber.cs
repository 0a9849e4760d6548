using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Регистрационный номер декларации на транспортные средства: код таможенного органа, код вида
    /// транспорта и порядковый номер (дата номера — дата подписи, Signer.IssueDate).
    /// </summary>
    public class RegNumber : SaveObject
    {
        private string fCustomsCode;
        private string fRegTransportModeCode;
        private string fGTDNumber;

        public RegNumber()
        {
        }

        public RegNumber(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string CustomsCode
        {
            get { return fCustomsCode; }
            set { fCustomsCode = value; DoPropertyChanged(nameof(CustomsCode)); }
        }

        public string RegTransportModeCode
        {
            get { return fRegTransportModeCode; }
            set { fRegTransportModeCode = value; DoPropertyChanged(nameof(RegTransportModeCode)); }
        }

        public string GTDNumber
        {
            get { return fGTDNumber; }
            set { fGTDNumber = value; DoPropertyChanged(nameof(GTDNumber)); }
        }
    }
}
