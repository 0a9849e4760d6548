using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class Declarant
    {
        /// <summary>БИН участника для граф форм: свой или из ИНН-сведений.</summary>
        [XmlIgnore]
        public string BINCommon
        {
            get { return !string.IsNullOrEmpty(BIN) ? BIN : ITN?.BIN; }
        }

        /// <summary>РНН (ИИН) участника для граф форм.</summary>
        [XmlIgnore]
        public string ITNCommon
        {
            get { return ITN?.RNN; }
        }
    }
}
