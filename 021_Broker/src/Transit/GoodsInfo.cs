/*
 * Holds a goods item's number, Tnved code and name, and joins them into one trimmed display line.
 */
using System;

namespace Broker.Transit
{
    public class GoodsInfo
    {
        public string Number { get; set; }
        public string Tnved { get; set; }
        public string Name { get; set; }

        public string DisplayText { get { return ("№" + Number + " " + Tnved + " " + Name).Trim(); } }
    }
}
