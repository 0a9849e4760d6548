/*
 * One goods location record of column 30 (document name, number and date); G30_2.DeleteEmptyRows
 * removes records for which IsEmpty is true.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запись графы 30 (G30_2): место нахождения товаров по документу.
    /// </summary>
    public class G30Item : SaveObject
    {
        public G30Item()
        {
        }

        public G30Item(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PrDocumentName { get; set; }

        public string PrDocumentNumber { get; set; }

        public System.DateTime PrDocumentDate { get; set; }

        /// <summary>
        /// Whitespace-only text counts as empty, and DateTime.MinValue, the default, means no date
        /// was set.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(PrDocumentName) && string.IsNullOrWhiteSpace(PrDocumentNumber)
                && PrDocumentDate == System.DateTime.MinValue;
        }
    }
}
