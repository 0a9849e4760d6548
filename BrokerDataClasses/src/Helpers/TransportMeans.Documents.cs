using Sector.Core;

namespace BrokerDataClasses
{
    public partial class TransportMeans : SaveObject
    {
        public TransportMeans()
        {
        }

        /// <summary>Транспортное средство документа mainObject (декларации на транспорт).</summary>
        public TransportMeans(SaveObject mainObject)
        {
            MainObject = mainObject;
        }
    }
}
