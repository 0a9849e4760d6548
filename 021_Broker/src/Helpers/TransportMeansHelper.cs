/*
 * Decides whether a transport row may switch between main vehicle and trailer, and returns the
 * reason as a message when it may not.
 */
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;

namespace Broker.Helpers
{
    public static class TransportMeansHelper
    {
        /// <summary>
        /// Returns false with a null comment when either argument is null or the list has fewer
        /// than two rows. The first row always stays a main vehicle.
        /// </summary>
        public static bool CanToggleTrailerMode(TransportMeans tm, IEnumerable<TransportMeans> list, out string comment)
        {
            comment = null;
            if (tm == null || list == null) return false;
            var tmsList = list.ToArray();
            if (tmsList.Length <= 1) return false;

            // Первое ТС не может быть прицепом
            if (tm == tmsList.First())
            {
                comment = "Переключение невозможно. Первое ТС не может быть прицепом";
                return false;
            }

            // Если это основное ТС (не прицеп), проверяем, не используется ли оно другими прицепами
            if (tm.TransportSign)
            {
                // A main vehicle is locked while any trailer row carries the same non-empty
                // TransportIdentifier. Rows with empty identifiers never block the switch.
                bool isUsedByTrailers = tmsList.Any(t =>
                    !t.TransportSign &&
                    !string.IsNullOrEmpty(t.TransportIdentifier) &&
                    t.TransportIdentifier == tm.TransportIdentifier);

                if (isUsedByTrailers)
                {
                    comment = "Переключение невозможно. Данное ТС используется как основное для прицепа(-ов)";
                    return false;
                }
            }

            return true;
        }
    }
}
