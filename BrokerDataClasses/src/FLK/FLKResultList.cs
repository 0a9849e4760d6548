/*
 * A bindable list of FLK results, filled in batches for display.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Результаты ФЛК для показа в окне.
    /// </summary>
    public class FLKResultList : BindingList<FLKResult>
    {
        /// <summary>
        /// A null list is ignored. Otherwise items are added one at a time, and each Add raises its
        /// own list change.
        /// </summary>
        public void AddList(IEnumerable<FLKResult> list)
        {
            if (list == null)
            {
                return;
            }
            foreach (FLKResult item in list)
            {
                Add(item);
            }
        }
    }
}
