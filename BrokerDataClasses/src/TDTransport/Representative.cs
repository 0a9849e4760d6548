/*
 * Holds a carrier representative's surname, name, middle name and post as four strings. Each
 * setter stores the value and then raises DoPropertyChanged with the property's own name, so views
 * bound to one field refresh on their own. IsEmpty tells a blank representative from a filled one.
 */
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Представитель перевозчика: фамилия, имя, отчество и должность.
    /// </summary>
    public class Representative : SaveObject
    {
        private string fPersonSurname;
        private string fPersonName;
        private string fPersonMiddleName;
        private string fPersonPost;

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

        public bool IsEmpty()
        {
            // True only when all four fields are null or empty; IsNullOrEmpty does not trim, so a
            // field holding just a space counts as filled.
            return string.IsNullOrEmpty(PersonSurname) && string.IsNullOrEmpty(PersonName)
                && string.IsNullOrEmpty(PersonMiddleName) && string.IsNullOrEmpty(PersonPost);
        }
    }
}
