/*
 * Builds the display text of the marking ranges in CIM and removes ranges, either all of them or
 * only the blank ones.
 */
using System.Linq;

namespace BrokerDataClasses
{
    public partial class G31_10
    {
        /// <summary>
        /// Диапазоны кодов маркировки через "; " ("первый - последний" или один код).
        /// </summary>
        public string StringValue
        {
            get
            {
                // A range with no Second gives just its first code, so ("A","B") and ("C",null)
                // give "A - B; C"; ranges blank at both ends are dropped.
                return string.Join("; ", CIM.Where(r => !string.IsNullOrWhiteSpace(r.First) || !string.IsNullOrWhiteSpace(r.Second))
                    .Select(r => string.IsNullOrWhiteSpace(r.Second) ? r.First : r.First + " - " + r.Second));
            }
        }

        /// <summary>Удаляет все диапазоны.</summary>
        public void Clear()
        {
            CIM.Clear();
        }

        /// <summary>Удаляет незаполненные диапазоны.</summary>
        public void ClearEmpty()
        {
            // ToList copies the matches first, since removing from CIM while enumerating its query
            // would throw.
            foreach (CIMRange range in CIM.Where(r => string.IsNullOrWhiteSpace(r.First) && string.IsNullOrWhiteSpace(r.Second)).ToList())
            {
                CIM.Remove(range);
            }
        }
    }
}
