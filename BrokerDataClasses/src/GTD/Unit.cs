using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Единица измерения: код, наименование и краткое наименование; заполняется из записи
    /// справочника единиц (Assign).
    /// </summary>
    public partial class Unit : SaveObject
    {
        [NeedSave]
        public string Code { get; set; }

        [NeedSave]
        public string Name { get; set; }

        [NeedSave]
        public string ShortName { get; set; }
    }
}
