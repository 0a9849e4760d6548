namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Отчёт, которому перед выборкой нужны параметры партии иностранных товаров (окно параметров).
    /// </summary>
    public interface ITETT1Report
    {
        /// <summary>
        /// Источник партии товаров, заданный пользователем.
        /// </summary>
        string PartySource { get; set; }
    }
}
