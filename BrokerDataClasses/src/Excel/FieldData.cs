namespace BrokerDataClasses.Excel
{
    /// <summary>
    /// Привязка столбца Excel (буква A..Z) к свойству записи списка (имя свойства; пусто - столбец не загружается).
    /// </summary>
    public class FieldData
    {
        public string ExcelCol { get; set; }

        public string FieldName { get; set; }
    }
}
