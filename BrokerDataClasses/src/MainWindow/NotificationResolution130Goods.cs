namespace BrokerDataClasses
{
    /// <summary>
    /// Товар в блоке уведомления к 130-му решению: номер товара в ДТ, код ТН ВЭД (графа 33) и описание (графа 31).
    /// </summary>
    public class NotificationResolution130Goods
    {
        public int Num { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }
    }
}
