using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Валюта, выбираемая в справочнике валют: код до выбора (fCode) и выбранный код.
    /// </summary>
    public class Currency : SaveObject
    {
        public string fCode;

        public Currency(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string Code
        {
            get { return fCode; }
            set { fCode = value; DoPropertyChanged(nameof(Code)); }
        }

        public string Name { get; set; }
    }
}
