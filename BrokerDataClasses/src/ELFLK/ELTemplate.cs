namespace BrokerDataClasses
{
    /// <summary>
    /// Шаблон проверки (строка таблицы ELTemplates): набор функций контроля одного вида документа.
    /// </summary>
    public class ELTemplate
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? ID.ToString() : Name;
        }
    }
}
