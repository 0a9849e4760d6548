using System.Collections.Generic;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Ответ сервиса справочников на запрос позиций ГСВС.
    /// </summary>
    public class GSVSItemsResult
    {
        public List<GSVSItem> Entries { get; set; } = new List<GSVSItem>();
    }
}
