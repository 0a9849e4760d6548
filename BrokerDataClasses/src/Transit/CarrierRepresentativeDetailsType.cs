/*
 * Holds a carrier representative's last, first and middle names as a SaveObject that can be
 * attached to an owning object through MainObject.
 */
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Представитель перевозчика (графа 50 ТД по решению 2): фамилия, имя, отчество.
    /// </summary>
    public class CarrierRepresentativeDetailsType : SaveObject
    {
        public CarrierRepresentativeDetailsType()
        {
        }

        public CarrierRepresentativeDetailsType(SaveObject owner)
        {
            MainObject = owner;
        }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public bool IsEmpty()
        {
            // Whitespace-only names count as blank, so a representative whose every name is " " is
            // still empty.
            return string.IsNullOrWhiteSpace(LastName) && string.IsNullOrWhiteSpace(FirstName) && string.IsNullOrWhiteSpace(MiddleName);
        }
    }
}
