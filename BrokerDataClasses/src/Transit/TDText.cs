/*
 * Builds comma-separated display text for declaration fields from separate parts.
 */
using System.Linq;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Строковое представление граф ТД (StringValue участников).
    /// </summary>
    internal static class TDText
    {
        /// <summary>
        /// Null, empty and whitespace parts are skipped and the rest trimmed: (" 12", "", "A")
        /// gives "12, A". All-blank input gives an empty string.
        /// </summary>
        public static string Join(params string[] parts)
        {
            return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        /// <summary>
        /// A null address gives null, not an empty string. A null Country only drops the country
        /// name from the result.
        /// </summary>
        public static string Address(Address address)
        {
            if (address == null)
            {
                return null;
            }
            return Join(address.PostalCode, address.Country?.Name, address.Region, address.City, address.StreetHouse);
        }
    }
}
