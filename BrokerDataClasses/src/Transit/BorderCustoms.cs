using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Пункт пропуска на границе (справочник 14): код, наименование, код страны.
    /// </summary>
    public class BorderCustoms : SaveObject
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(CountryCode); }
        }
    }
}
