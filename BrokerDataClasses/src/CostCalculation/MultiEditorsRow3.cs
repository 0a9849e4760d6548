namespace BrokerDataClasses.CostCalculation
{
    /// <summary>
    /// Строка добавочного листа ДТС-1: графа (Group), её название (Field), свойство товара ДТС
    /// (GoodyCost), которое показывают столбцы товаров, и шаблон их редактора (TemplateName; пусто -
    /// только показ: итоговые графы).
    /// </summary>
    public class MultiEditorsRow3
    {
        public MultiEditorsRow3(string group, string field, string propertyName, string templateName)
        {
            Group = group;
            Field = field;
            PropertyName = propertyName;
            TemplateName = templateName;
        }

        public string Group { get; }

        public string Field { get; }

        public string TemplateName { get; }

        internal string PropertyName { get; }
    }
}
