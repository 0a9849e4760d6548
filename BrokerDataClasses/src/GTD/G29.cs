using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 29: таможенные органы (код, наименование, страна).
    /// </summary>
    public class G29 : SaveObject
    {
        public G29()
        {
        }

        public G29(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<TOItem> List { get; set; } = new BindingList<TOItem>();

        /// <summary>
        /// Удаляет незаполненные записи (без кода и наименования органа).
        /// </summary>
        public void ClearEmpty()
        {
            foreach (TOItem item in List.Where(i => string.IsNullOrWhiteSpace(i.CodeTO) && string.IsNullOrWhiteSpace(i.NameTO)).ToList())
            {
                List.Remove(item);
            }
        }

        /// <summary>
        /// Текст графы 29: код и наименование каждого таможенного органа, органы - через ", ".
        /// </summary>
        public override void ReCalcStringValue()
        {
            StringValue = string.Join(", ", List.Select(i => string.Join(" ", new[] { i.CodeTO, i.NameTO }.Where(s => !string.IsNullOrWhiteSpace(s))))
                .Where(s => s.Length > 0));
        }
    }
}
