namespace BrokerDataClasses
{
    /// <summary>
    /// Настройка профиля пользователя: номер, значение строкой и тип значения.
    /// </summary>
    public class DbProperty
    {
        public int Id { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }
    }
}
