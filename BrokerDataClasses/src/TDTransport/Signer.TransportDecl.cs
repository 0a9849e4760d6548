/*
 * Adds to Signer the signer's surname, name, middle name and post, plus the customs
 * representative's name, BIN and two documents. Each string setter raises DoPropertyChanged with
 * its own name. TDTransportMain subscribes to these events through Attach and refreshes its
 * header. Replacing Sertificate or ServiceContract raises nothing, because both are plain
 * auto-properties.
 */
namespace BrokerDataClasses.TDTransport
{
    public partial class Signer
    {
        private string fPersonSurname;
        private string fPersonName;
        private string fPersonMiddleName;
        private string fPersonPost;
        private string fRepresentativeName;
        private string fBIN;

        public string PersonSurname
        {
            get { return fPersonSurname; }
            set { fPersonSurname = value; DoPropertyChanged(nameof(PersonSurname)); }
        }

        public string PersonName
        {
            get { return fPersonName; }
            set { fPersonName = value; DoPropertyChanged(nameof(PersonName)); }
        }

        public string PersonMiddleName
        {
            get { return fPersonMiddleName; }
            set { fPersonMiddleName = value; DoPropertyChanged(nameof(PersonMiddleName)); }
        }

        public string PersonPost
        {
            get { return fPersonPost; }
            set { fPersonPost = value; DoPropertyChanged(nameof(PersonPost)); }
        }

        /// <summary>Таможенный представитель (наименование).</summary>
        public string RepresentativeName
        {
            // Setting RepresentativeName leaves BIN and the two documents untouched, so these
            // fields are independent of each other and can disagree.
            get { return fRepresentativeName; }
            set { fRepresentativeName = value; DoPropertyChanged(nameof(RepresentativeName)); }
        }

        /// <summary>БИН таможенного представителя: по нему ищется участник ВЭД.</summary>
        public string BIN
        {
            get { return fBIN; }
            // No format check or trimming is done, so any string, null included, is stored and
            // reported.
            set { fBIN = value; DoPropertyChanged(nameof(BIN)); }
        }

        /// <summary>Свидетельство таможенного представителя.</summary>
        public PrDocument Sertificate { get; set; } = new PrDocument();

        /// <summary>Договор с таможенным представителем.</summary>
        public PrDocument ServiceContract { get; set; } = new PrDocument();
    }
}
