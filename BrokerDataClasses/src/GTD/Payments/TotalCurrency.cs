using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Валюта итога общей таблицы расходов (код выбирается из справочника валют).
    /// </summary>
    public class TotalCurrency : SaveObject
    {
        private string fCode;

        public string Code
        {
            get { return fCode; }
            set { fCode = value; DoPropertyChanged(nameof(Code)); }
        }

        public string Name { get; set; }
    }
}
