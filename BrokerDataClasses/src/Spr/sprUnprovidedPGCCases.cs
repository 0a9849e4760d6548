using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника случаев непредоставления ПГК (код, наименование, срок действия),
    /// как её показывает DlgUnprovidedPGCCases. Имя таблицы - по имени справочника.
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "UnprovidedPGCCases")]
    public class sprUnprovidedPGCCases : sprClassifierRec
    {
    }
}
