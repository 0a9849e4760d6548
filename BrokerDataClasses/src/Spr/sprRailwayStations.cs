using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Железнодорожные станции» (графа 50 ТД).
    /// </summary>
    [Dictionary]
    public class sprRailwayStations : sprClassifier<sprRailwayStationsRec>
    {
        public sprRailwayStations()
            : base(57, "Железнодорожные станции")
        {
        }
    }
}
