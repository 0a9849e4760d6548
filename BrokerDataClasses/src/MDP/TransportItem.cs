/*
 * One vehicle row of the transport table, with plain properties and an IsEmpty test that checks
 * only the text fields.
 */
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Транспортное средство книжки МДП (строка таблицы транспорта).
    /// </summary>
    public class TransportItem : SaveObject
    {
        public TransportItem()
        {
        }

        public TransportItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>Вид ТС (тягач, прицеп...).</summary>
        public string TransportMeans { get; set; }

        public string TransportKindCode { get; set; }

        public string TransportMarkCode { get; set; }

        public string TransportIdentifier { get; set; }

        public string TransportMeansNationalCode { get; set; }

        /// <summary>
        /// This flag is not part of IsEmpty, so a row with only this flag set still counts as
        /// empty.
        /// </summary>
        public bool TransportSign { get; set; }

        public string ActiveTransportIdentifier { get; set; }

        public bool IsEmpty()
        {
            // Empty only when all six strings are null, empty or whitespace. A single character in
            // any of them keeps the row.
            return string.IsNullOrWhiteSpace(TransportMeans) && string.IsNullOrWhiteSpace(TransportKindCode)
                && string.IsNullOrWhiteSpace(TransportMarkCode) && string.IsNullOrWhiteSpace(TransportIdentifier)
                && string.IsNullOrWhiteSpace(TransportMeansNationalCode) && string.IsNullOrWhiteSpace(ActiveTransportIdentifier);
        }
    }
}
