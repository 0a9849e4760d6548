using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class G30_2
    {
        public G30_2()
        {
        }

        public G30_2(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Места нахождения товаров (по одной вкладке редактора на запись).
        /// </summary>
        public BindingList<G30Item> List { get; set; } = new BindingList<G30Item>();

        /// <summary>
        /// Таможенная процедура документа-владельца.
        /// </summary>
        public Regime Regime
        {
            get { return (MainObject as GTD)?.Regime; }
        }

        /// <summary>
        /// Удаляет незаполненные записи.
        /// </summary>
        public void DeleteEmptyRows()
        {
            foreach (G30Item item in List.Where(i => i.IsEmpty()).ToList())
            {
                List.Remove(item);
            }
        }
    }
}
