namespace BrokerDataClasses.R2
{
    /// <summary>
    /// Валюта (код и наименование), выбираемая из справочника валют.
    /// </summary>
    public class Currency : CodeInfo
    {
    }
}
