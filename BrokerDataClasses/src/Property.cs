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

        /// <summary>Ставка НДС пользователя графы 47 (G47Property.NDS).</summary>
        NDS_G47_DATA,

        /// <summary>НДС процедуры 40/21 от стоимости переработки (G47Property.IsCalcNDSFromProcessingCostProc4021).</summary>
        IS_CALC_NDS_FROM_PROCESSING_COST_PROC_4021,
    }
}
