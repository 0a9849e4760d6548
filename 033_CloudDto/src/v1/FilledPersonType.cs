/*
 * Describes a person record made up of name parts, IIN, post, head flag, contact details and
 * identity card, plus nested records for a representative certificate, a representative and an
 * authority document. Each of the three nested classes repeats a document name, number and date.
 * The certificate type adds BIN, IIN and ITN, and the authority type adds a completion date.
 */
using System;

namespace Cloud.Dto.v1
{
    public class FilledPersonType
    {
        public string SecurityLabelCode { get; set; }
        public string PersonSurname { get; set; }
        public string PersonName { get; set; }
        public string PersonMiddleName { get; set; }
        public string IIN { get; set; }
        public bool IsHead { get; set; }
        public string PersonPost { get; set; }
        public ContactType Contact { get; set; }
        public IdentityCardType IdentityCard { get; set; }
        public CustomsRepresCertificateType CustomsRepresCertificate { get; set; }
        public CustomsRepresentativeType CustomsRepresentative { get; set; }
        public AuthoritesDocumentType AuthoritesDocument { get; set; }
        public string RegNumberDoc { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so an unset value is DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime ExecutionDate { get; set; }
    }

    public class CustomsRepresCertificateType
    {
        public string PrDocumentName { get; set; }
        public string PrDocumentNumber { get; set; }
        /// <summary>
        /// This date is non-nullable, unlike the document date in WarehousePlaceType, so an unset
        /// value is DateTime.MinValue.
        /// </summary>
        public DateTime PrDocumentDate { get; set; }
        public string BIN { get; set; }
        public string IIN { get; set; }
        public ITNType ITN { get; set; }
    }

    public class CustomsRepresentativeType
    {
        public string PrDocumentName { get; set; }
        public string PrDocumentNumber { get; set; }
        public DateTime PrDocumentDate { get; set; }
    }

    public class AuthoritesDocumentType
    {
        public string PrDocumentName { get; set; }
        public string PrDocumentNumber { get; set; }
        public DateTime PrDocumentDate { get; set; }
        public DateTime ComplationAuthorityDate { get; set; }
    }
}
