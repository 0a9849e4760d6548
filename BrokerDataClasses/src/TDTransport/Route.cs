/*
 * Holds box 5 of the transport declaration: flight number, flight date and time, and a list of
 * destinations. StringValue builds the box text on each read from the number and the non-empty
 * destinations, and ClearEmpty removes blank destination rows from the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Графа 5 декларации на транспортные средства: рейс и места назначения.
    /// </summary>
    public class Route : SaveObject
    {
        private string fFlightNumber;
        private DateTime? fFlightDate;
        private DateTime? fFlightTime;

        public Route()
        {
        }

        public Route(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string FlightNumber
        {
            get { return fFlightNumber; }
            set { fFlightNumber = value; DoPropertyChanged(nameof(FlightNumber)); }
        }

        public DateTime? FlightDate
        {
            get { return fFlightDate; }
            set { fFlightDate = value; DoPropertyChanged(nameof(FlightDate)); }
        }

        public DateTime? FlightTime
        {
            get { return fFlightTime; }
            set { fFlightTime = value; DoPropertyChanged(nameof(FlightTime)); }
        }

        public ObservableCollection<Destination> DestinationList { get; set; } = new ObservableCollection<Destination>();

        /// <summary>
        /// Текст графы: номер рейса и места назначения через запятую.
        /// </summary>
        public string StringValue
        {
            get
            {
                // With FlightNumber "101" and two non-empty destinations whose texts are "A" and
                // "B", the result is "101, A, B"; a null FlightNumber is dropped by the filter
                // below, leaving "A, B".
                var parts = new[] { FlightNumber }.Concat(DestinationList.Where(d => !d.IsEmpty()).Select(d => d.StringValue));
                return string.Join(", ", parts.Where(s => !string.IsNullOrEmpty(s)));
            }
            // The setter discards the value, so assigning StringValue changes nothing; the text
            // always comes from the fields above.
            set { }
        }

        /// <summary>
        /// Убирает пустые строки мест назначения.
        /// </summary>
        public void ClearEmpty()
        {
            // ToList takes a snapshot of the empty rows first, because removing from
            // DestinationList while its Where query is still enumerating would throw for a
            // modified collection.
            foreach (var d in DestinationList.Where(d => d.IsEmpty()).ToList())
                DestinationList.Remove(d);
        }
    }
}
