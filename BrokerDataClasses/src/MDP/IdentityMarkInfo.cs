/*
 * Identification mark of a goods shipment, made of a number and a description.
 */
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Средство идентификации товарной партии: номер и описание.
    /// </summary>
    public class IdentityMarkInfo : SaveObject
    {
        public IdentityMarkInfo()
        {
        }

        public IdentityMarkInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string IdentityNumber { get; set; }

        public string MarkDescription { get; set; }

        /// <summary>
        /// A field that holds only whitespace counts as empty, so a mark with only a description is
        /// not empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(IdentityNumber) && string.IsNullOrWhiteSpace(MarkDescription);
        }
    }
}
