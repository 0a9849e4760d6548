/*
 * Keeps the filler, driver, declarer, carrier and representative-contract data of the declaration
 * and builds the box text from part of it. Only the filler's name parts, the post, and the
 * contract name and number reach StringValue. The driver data, the identity cards and the contract
 * date are never written there, and StringValue keeps its last value until ReCalcStringValue is
 * called.
 */
using System;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class G54
    {
        /// <summary>Лицо, заполнившее декларацию: имя, отчество, фамилия, должность.</summary>
        public string FillerName { get; set; }

        public string FillerMiddleName { get; set; }

        public string FillerSurname { get; set; }

        public string FillerPost { get; set; }

        public ContactsClass Contacts { get; set; } = new ContactsClass(null);

        public IdentityCard FillerIdentityCard { get; set; } = new IdentityCard();

        /// <summary>Водитель: отчество, имя, фамилия, должность.</summary>
        public string DriverMiddleName { get; set; }

        public string DriverName { get; set; }

        public string DriverSurname { get; set; }

        public string DriverPost { get; set; }

        /// <summary>Страна регистрации водителя (справочник 1) и его документ.</summary>
        public CodeInfo DriverRegCountryCode { get; set; } = new CodeInfo();

        public IdentityCard DriverIdentityCard { get; set; } = new IdentityCard();

        public Declarant Declarer { get; set; } = new Declarant();

        public Declarant Carrier { get; set; } = new Declarant();

        /// <summary>Код защищённой метки, взятый из настроек.</summary>
        public string PrevProtectedLabelCode { get; set; }

        /// <summary>Договор таможенного представителя с декларантом.</summary>
        public string ContractRepresDeclName { get; set; }

        public string ContractRepresDeclNumber { get; set; }

        public DateTime ContractRepresDeclDate { get; set; }

        /// <summary>Текст графы: заполненные сведения через "; ".</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            // The surname comes first, then the name and the middle name, and each is skipped if
            // null or empty; for example, a surname and name alone give "Surname Name" with one
            // space.
            string filler = string.Join(" ", new[] { FillerSurname, FillerName, FillerMiddleName }.Where(s => !string.IsNullOrEmpty(s)));
            // When every filler part is empty the joined filler is an empty string and the filter
            // drops it, so with nothing filled StringValue becomes an empty string rather than ";
            // ".
            StringValue = string.Join("; ", new[] { filler, FillerPost, ContractRepresDeclName, ContractRepresDeclNumber }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
