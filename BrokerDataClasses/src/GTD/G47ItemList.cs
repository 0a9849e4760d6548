using System.Collections.Generic;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строки графы 47 (G47.List): список с уведомлениями; список строк (List&lt;G47Item&gt;) переходит в него
    /// сам, так что `g47?.List ?? new List&lt;G47Item&gt;()` даёт строки графы или пустой список.
    /// </summary>
    public class G47ItemList : BindingList<G47Item>
    {
        public G47ItemList()
        {
        }

        public G47ItemList(IList<G47Item> items) : base(items)
        {
        }

        public static implicit operator G47ItemList(List<G47Item> items)
        {
            return items == null ? null : new G47ItemList(items);
        }
    }
}
