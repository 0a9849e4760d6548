namespace BrokerDataClasses.Property
{
    /// <summary>
    /// Настройки программы, которые редакторы меняют по имени (PropertiesData.SetValue).
    /// </summary>
    public enum _PropertiesEnum
    {
        /// <summary>Описание кода ТН ВЭД в графе 31 раскрыто.</summary>
        G31ExpandDescriptionTnved,
    }
}
