/*
 * Event data carrying three existence flags named DTS, KDT and PGC; the constructor sets them, but
 * handlers can still overwrite them because the setters are public.
 */
using BrokerDataClasses;
using System;

namespace Broker.DocCloud
{
    public class DeclarationVersionBranchedEventArgs : EventArgs
    {
        public bool DTSExists { get; set; }
        public bool KDTExists { get; set; }
        public bool PGCExists { get; set; }

        public DeclarationVersionBranchedEventArgs(bool dtsExists, bool kdtExists, bool pgcExists)
        {
            DTSExists = dtsExists;
            KDTExists = kdtExists;
            PGCExists = pgcExists;
        }
    }
}
