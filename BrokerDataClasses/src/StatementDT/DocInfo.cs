using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Документы заявления (к ДТ): список документов с товарами, к которым они относятся.
    /// </summary>
    public class DocInfo : SaveObject
    {
        public DocInfo()
        {
        }

        public DocInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<DocInfoItem> List { get; set; } = new BindingList<DocInfoItem>();

        /// <summary>
        /// Убирает пустые строки.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (DocInfoItem item in List.Where(i => i.IsEmpty()).ToList())
                List.Remove(item);
        }
    }
}
