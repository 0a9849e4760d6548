using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Графа 6 декларации на транспортные средства: экипаж (описание и число членов).
    /// </summary>
    public class CrewInfo : SaveObject
    {
        public string CrewDescription { get; set; }

        public int? TotalMemberCount { get; set; }
    }
}
