namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Страна (код и наименование), выбираемая из справочника стран.
    /// </summary>
    public class Country : CodeInfo
    {
    }
}
