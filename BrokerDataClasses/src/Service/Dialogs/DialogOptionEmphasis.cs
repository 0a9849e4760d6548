namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Выделение кнопки диалога выбора: обычная, основная (выделена) или второстепенная.
    /// </summary>
    public enum DialogOptionEmphasis
    {
        Normal,
        Primary,
        Secondary
    }
}
