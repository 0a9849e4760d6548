/*
 * Core of G50: the constructor creates the principal and carrier Declarant objects owned by this
 * graph, and the driver, filler and contact parts start as fresh objects, so none of them is null
 * on a new instance.
 */
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 50 ТД: принципал (декларант), перевозчик и лицо, заполнившее ТД.
    /// </summary>
    public partial class G50 : SaveObject
    {
        public G50()
        {
            // Both declarants point back at this graph; G50's StringValue reads
            // Declarer.OrganizationName and Declarer.Address, so Declarer must stay non-null.
            Declarer = new Declarant { MainObject = this };
            Carrier = new Declarant { MainObject = this };
        }

        public Declarant Declarer { get; set; }

        public Declarant Carrier { get; set; }

        /// <summary>Страна регистрации транспортного средства водителя.</summary>
        public CodeInfo DriverRegCountryCode { get; set; } = new CodeInfo();

        /// <summary>Водитель ТС: отчество, имя, фамилия, должность и документ.</summary>
        public string DriverMiddleName { get; set; }

        public string DriverName { get; set; }

        public string DriverSurname { get; set; }

        public string DriverPost { get; set; }

        public IdentityCard DriverIdentityCard { get; set; } = new IdentityCard();

        public string FillerSurname { get; set; }

        public string FillerName { get; set; }

        public string FillerMiddleName { get; set; }

        public string FillerPost { get; set; }

        public IdentityCard FillerIdentityCard { get; set; } = new IdentityCard();

        public ContactsClass Contacts { get; set; } = new ContactsClass();
    }
}
