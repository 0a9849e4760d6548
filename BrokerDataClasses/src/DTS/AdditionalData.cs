using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Дополнительные сведения ДТС (лицензионные платежи, иные расчёты) по товарам; MainObject - ДТС.
    /// </summary>
    public class AdditionalData : SaveObject
    {
        public AdditionalData()
        {
        }

        public AdditionalData(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<AdditionalDataItem> List { get; set; } = new BindingList<AdditionalDataItem>();

        /// <summary>Упорядочивает строки по номеру товара; строки одного товара сохраняют порядок.</summary>
        public void SortList()
        {
            var sorted = List.OrderBy(i => i.GoodyNum).ToList();
            List.RaiseListChangedEvents = false;
            List.Clear();
            foreach (AdditionalDataItem item in sorted)
                List.Add(item);
            List.RaiseListChangedEvents = true;
            List.ResetBindings();
        }
    }
}
