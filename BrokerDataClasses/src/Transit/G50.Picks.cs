using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Transit
{
    public partial class G50
    {
        /// <summary>
        /// Выбор из справочника «Железнодорожные станции»: код станции в код железнодорожной станции графы;
        /// из «Декларантов для графы 54»: имя, отчество, фамилия и должность
        /// заполнившего графу, как страница вносит их в справочник.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprRailwayStationsRec station)
            {
                RailwayStationCode = station.Code;
                DoPropertyChanged(nameof(RailwayStationCode));
            }
            else if (source is sprDeclarantG54Rec declarant)
            {
                FillerName = declarant.Name;
                FillerMiddleName = declarant.SecondName;
                FillerSurname = declarant.SurName;
                FillerPost = declarant.Post;
                DoPropertyChanged(null);
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
