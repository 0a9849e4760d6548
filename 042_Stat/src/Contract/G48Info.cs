/*
 * Holds a payment document's kind, number and two dates. Dates that are never set stay at
 * DateTime.MinValue.
 */
using System;

namespace Stat.Contract
{
    public class G48Info
    {
        public string VidPl { get; set; }

        public string NumDoc { get; set; }

        public DateTime DateDoc { get; set; }

        public DateTime DateUpl { get; set; }

    }
}
