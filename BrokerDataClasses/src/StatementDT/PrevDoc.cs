/*
 * Keeps a statement's preceding documents as a BindingList of PrevDocItem. ClearEmpty drops the
 * rows that PrevDocItem.IsEmpty reports as empty.
 */
using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Предшествующие документы заявления.
    /// </summary>
    public class PrevDoc : SaveObject
    {
        public PrevDoc()
        {
        }

        public PrevDoc(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<PrevDocItem> List { get; set; } = new BindingList<PrevDocItem>();

        /// <summary>
        /// Убирает пустые строки.
        /// </summary>
        public void ClearEmpty()
        {
            // ToList takes a snapshot first, because removing from the BindingList while
            // enumerating it would throw InvalidOperationException.
            foreach (PrevDocItem item in List.Where(i => i.IsEmpty()).ToList())
                List.Remove(item);
        }
    }
}
