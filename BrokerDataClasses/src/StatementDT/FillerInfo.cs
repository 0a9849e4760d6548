/*
 * Holds the person who filled in the statement. Its name and post properties store their value and
 * then call DoPropertyChanged with their own name. The identity card and contacts are nested
 * objects created with the instance.
 */
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Лицо, заполнившее заявление: ФИО, должность, удостоверение личности и контакты.
    /// </summary>
    public class FillerInfo : BrokerSaveObject
    {
        public FillerInfo()
        {
        }

        public FillerInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        private string fFillerSurname;
        public string FillerSurname
        {
            get { return fFillerSurname; }
            set { fFillerSurname = value; DoPropertyChanged(nameof(FillerSurname)); }
        }

        private string fFillerName;
        public string FillerName
        {
            get { return fFillerName; }
            set { fFillerName = value; DoPropertyChanged(nameof(FillerName)); }
        }

        private string fFillerMiddleName;
        public string FillerMiddleName
        {
            get { return fFillerMiddleName; }
            set { fFillerMiddleName = value; DoPropertyChanged(nameof(FillerMiddleName)); }
        }

        private string fFillerPost;
        public string FillerPost
        {
            get { return fFillerPost; }
            set { fFillerPost = value; DoPropertyChanged(nameof(FillerPost)); }
        }

        /// <summary>
        /// A new instance starts at CustomsRepresCertificateCode, because that is the enum's first
        /// member and its value is 0.
        /// </summary>
        private FillerInfoAssignDocCodeMode fFillerInfoAssignDocCodeMode;
        /// <summary>Какой код документа заполнит выбор из справочника.</summary>
        public FillerInfoAssignDocCodeMode FillerInfoAssignDocCodeMode
        {
            get { return fFillerInfoAssignDocCodeMode; }
            set { fFillerInfoAssignDocCodeMode = value; DoPropertyChanged(nameof(FillerInfoAssignDocCodeMode)); }
        }

        /// <summary>
        /// Both nested objects exist from construction, so reading their members on a new instance
        /// does not hit null. Replacing the whole object calls no DoPropertyChanged.
        /// </summary>
        public IdentityCard FillerIdentityCard { get; set; } = new IdentityCard();

        public ContactsClass Contacts { get; set; } = new ContactsClass();
    }
}
