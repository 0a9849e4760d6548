namespace BrokerDataClasses
{
    /// <summary>
    /// Код и наименование, выбранные из справочника (BaseDictionary.Exec), как у графы (CodeInfo).
    /// </summary>
    public class CodeName : CodeInfo
    {
    }
}
