namespace BrokerDataClasses
{
    public partial class G54
    {
        /// <summary>Наименование (код вида) свидетельства таможенного представителя.</summary>
        public string CustomsRepresCertificateName { get; set; }

        /// <summary>Наименование (код вида) документа о полномочиях.</summary>
        public string AuthoritesDocumentName { get; set; }

        /// <summary>Номер документа о полномочиях.</summary>
        public string AuthoritesDocumentNumber { get; set; }
    }
}
