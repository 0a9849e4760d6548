/// <summary>
/// Настройки программы, которые редакторы меняют по имени (PropertiesData.SetValue). Тип стоит вне пространств имён:
/// вызывающие пишут Property._PropertiesEnum рядом с пространством имён BrokerDataClasses.Property.
/// </summary>
public static class Property
{
    public enum _PropertiesEnum
    {
        /// <summary>Описание кода ТН ВЭД в графе 31 раскрыто.</summary>
        G31ExpandDescriptionTnved,
    }
}
