namespace BrokerDataClasses
{
    /// <summary>
    /// Состояние документа в списке стартовой страницы (и вид документа заявления: проект или
    /// шаблон).
    /// </summary>
    public enum DocState
    {
        Design,
        Template,
        Mine,
        Load,
        Signed,
        SignaturePart_1
    }
}
