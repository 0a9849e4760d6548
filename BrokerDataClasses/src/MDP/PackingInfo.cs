using System.ComponentModel;
using System.Linq;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Сведения об упаковке или о грузовых местах товара.
    /// </summary>
    public class PackingInfo
    {
        public BindingList<PackingInfoTypeItem> List { get; } = new BindingList<PackingInfoTypeItem>();

        /// <summary>Убирает пустые строки.</summary>
        public void RemoveBlankRows()
        {
            foreach (PackingInfoTypeItem item in List.Where(i => i.IsEmpty()).ToList())
                List.Remove(item);
        }
    }
}
