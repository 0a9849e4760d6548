using System;

namespace BrokerDataClasses
{
    public partial class DocData
    {
        // Columns of the declarations table that the start page fills in the background when they are empty.
        public string G7_STR { get; set; }

        public string G9_STR { get; set; }

        public string IIN { get; set; }

        public DateTime ReportDate { get; set; }

        /// <summary>
        /// The declaration has the VTO sign (VTO_sign).
        /// </summary>
        public bool IsVTO { get; set; }
    }
}
