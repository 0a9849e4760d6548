using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Место погрузки графы 27: описание места и код таможенного органа.
    /// </summary>
    public class LoadingPlaceOther : SaveObject
    {
        public LoadingPlaceOther()
        {
        }

        public LoadingPlaceOther(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string GoodsLoadingPlaceDesc { get; set; }

        public string CustomsOfficeID { get; set; }
    }
}
