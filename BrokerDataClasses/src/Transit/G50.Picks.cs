using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Transit
{
    public partial class G50
    {
        /// <summary>
        /// Выбор из справочника «Железнодорожные станции»: код станции в код железнодорожной станции графы.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprRailwayStationsRec station)
            {
                RailwayStationCode = station.Code;
                DoPropertyChanged(nameof(RailwayStationCode));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
