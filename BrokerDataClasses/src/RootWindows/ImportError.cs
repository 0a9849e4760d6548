namespace BrokerDataClasses
{
    /// <summary>
    /// Ошибка загрузки электронной копии: заголовок и подробности.
    /// </summary>
    public class ImportError
    {
        public string Title { get; set; }

        public string Details { get; set; }
    }
}
