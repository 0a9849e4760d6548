/*
 * Adds the vehicle's mark, nationality and VIN to TransportMeans and decides whether a row holds
 * any vehicle data.
 */
namespace BrokerDataClasses
{
    public partial class TransportMeans
    {
        /// <summary>Прицеп строки прежнего формата (до разбивки на отдельные средства).</summary>
        public string ActiveTransportIdentifier { get; set; }

        /// <summary>Код марки.</summary>
        public string TransportMarkCode { get; set; }

        public string Mark { get; set; }

        public string TransportMeansNationalityCode { get; set; }

        public string VIN { get; set; }

        public bool IsEmpty
        {
            get
            {
                // A row is empty only when all seven of these strings are null or empty;
                // ActiveTransportIdentifier and TransportSign are not checked.
                return string.IsNullOrEmpty(TransportIdentifier) && string.IsNullOrEmpty(TransportMeansNationalityCode) && string.IsNullOrEmpty(TransportKindCode)
                    && string.IsNullOrEmpty(TransportMarkCode) && string.IsNullOrEmpty(Mark) && string.IsNullOrEmpty(Type) && string.IsNullOrEmpty(VIN);
            }
        }
    }
}
