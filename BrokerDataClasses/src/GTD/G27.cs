/*
 * Column 27 as plain properties: information type code, licence or certificate number and date,
 * two flags and further loading places.
 */
using System;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 27: место погрузки/перегрузки и сведения о лицензии/сертификате.
    /// </summary>
    public class G27 : SaveObject
    {
        public string InformationTypeCode { get; set; }

        public string CertificateNumber { get; set; }

        /// <summary>
        /// Nullable, so a missing certificate date is null rather than DateTime.MinValue as in
        /// other rows.
        /// </summary>
        public DateTime? CertificateDate { get; set; }

        public bool Licence { get; set; }

        public bool Sertificate { get; set; }

        public BindingList<LoadingPlaceOther> LoadingPlaceOther { get; set; } = new BindingList<LoadingPlaceOther>();
    }
}
