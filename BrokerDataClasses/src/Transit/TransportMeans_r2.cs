using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Транспортное средство графы 18/21 ТД по решению 2; MainObject - декларация.
    /// </summary>
    public class TransportMeans_r2 : SaveObject
    {
        public TransportMeans_r2()
        {
        }

        public TransportMeans_r2(SaveObject owner)
        {
            MainObject = owner;
        }
    }
}
