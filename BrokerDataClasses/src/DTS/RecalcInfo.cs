using System.ComponentModel;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Сведения о пересчёте валюты ДТС-1 (таблица под добавочным листом).
    /// </summary>
    public class RecalcInfo
    {
        public BindingList<RecalcInfoItem> List { get; set; } = new BindingList<RecalcInfoItem>();
    }
}
