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
        /// <summary>
        /// Декларация сформирована и подписывается (GTD.Status 2): её больше не сохраняют.
        /// </summary>
        SignaturePart_1,
        Mine,
        Load,
        Signed
    }
}
