using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запись графы 53: таможенный орган (код, наименование) и страна.
    /// </summary>
    public partial class TOItem : SaveObject
    {
        public TOItem()
        {
        }

        public TOItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string CodeTO { get; set; }

        public string NameTO { get; set; }

        public string CountryTO { get; set; }
    }
}
