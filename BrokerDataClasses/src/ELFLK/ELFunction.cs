namespace BrokerDataClasses
{
    /// <summary>
    /// Функция контроля: строка таблицы ELFunctions (класс TypeName из сборки FileName).
    /// </summary>
    public class ELFunction
    {
        public int ID { get; set; }

        public string TypeName { get; set; }

        public string FileName { get; set; }
    }
}
