namespace BrokerDataClasses
{
    /// <summary>
    /// Значение перечисления для выбора в списке: показывается его отображаемое имя.
    /// </summary>
    public class EnumValueItem
    {
        public EnumValueItem(object value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public object Value { get; }

        public string DisplayName { get; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
