namespace BrokerDataClasses.Excel
{
    /// <summary>
    /// Свойство записи, которое можно загрузить из столбца Excel: имя свойства, видимое имя и
    /// признак, что оно ещё не выбрано для другого столбца.
    /// </summary>
    public class ClassPropery
    {
        public string Property { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}
