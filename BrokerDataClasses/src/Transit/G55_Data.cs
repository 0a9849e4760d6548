/*
 * One transhipment row of box 55, holding the reload country, the customs office there and the
 * transport means after reload, all created with the row so none start as null. Assign copies
 * values from another row into this row's own nested objects.
 */
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Строка графы 55 ТД: одна перегрузка; MainObject - декларация.
    /// </summary>
    public partial class G55_Data : SaveObject
    {
        /// <summary>
        /// Leaves MainObject unset, unlike the owner constructor.
        /// </summary>
        public G55_Data()
        {
        }

        public G55_Data(BrokerSaveObject owner)
        {
            MainObject = owner;
        }

        /// <summary>Транспортное средство после перегрузки.</summary>
        public TransportMeans ReloadingTransportMeans { get; set; } = new TransportMeans();

        /// <summary>Страна перегрузки.</summary>
        public CodeInfo ReloadCountry { get; set; } = new CodeInfo();

        /// <summary>Таможенный орган в месте перегрузки (код и наименование).</summary>
        public CodeInfo ReloadingCustomsOffice { get; set; } = new CodeInfo();

        /// <summary>
        /// Копирует перегрузку из другой строки графы 55.
        /// </summary>
        public override void Assign(object source)
        {
            // Only country and transport means are copied; container, place and customs office
            // fields keep this row's values.
            if (source is G55_Data data)
            {
                ReloadCountry.Code = data.ReloadCountry.Code;
                ReloadCountry.Name = data.ReloadCountry.Name;
                TransportMeans means = data.ReloadingTransportMeans;
                // Fields are copied one by one, so this call leaves the two rows sharing no nested
                // object.
                ReloadingTransportMeans.Country.Code = means.Country.Code;
                ReloadingTransportMeans.Country.Name = means.Country.Name;
                ReloadingTransportMeans.TransportIdentifier = means.TransportIdentifier;
                ReloadingTransportMeans.TransportKindCode = means.TransportKindCode;
                ReloadingTransportMeans.Type = means.Type;
                ReloadingTransportMeans.TransportMarkCode = means.TransportMarkCode;
                ReloadingTransportMeans.Mark = means.Mark;
                ReloadingTransportMeans.TransportMeansNationalityCode = means.TransportMeansNationalityCode;
            }
            else
            {
                // Other sources take the base behaviour.
                base.Assign(source);
            }
        }
    }
}
