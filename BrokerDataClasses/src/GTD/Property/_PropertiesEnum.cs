namespace BrokerDataClasses.Property
{
    /// <summary>
    /// Настройки программы по имени для вызывающих из пространства имён BrokerDataClasses.Property (PropertiesData.GetValue/SetValue):
    /// те же настройки, что Property._PropertiesEnum, член с тем же именем - та же настройка.
    /// </summary>
    public enum _PropertiesEnum
    {
        /// <summary>Ставка НДС пользователя графы 47 (G47Property.NDS).</summary>
        NDS_G47_DATA,
    }
}
