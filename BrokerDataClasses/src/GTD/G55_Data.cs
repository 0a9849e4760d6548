using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запись графы 55: перегрузка (место, страна, новое транспортное средство).
    /// </summary>
    public class G55_Data : SaveObject
    {
        public G55_Data()
        {
        }

        public G55_Data(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public TransportMeans ReloadingTransportMeans { get; set; } = new TransportMeans();

        public CodeInfo ReloadCountry { get; set; } = new CodeInfo();
    }
}
