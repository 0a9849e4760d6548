namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Связь списка «Мои ДТ» с облаком: заголовки синхронизированы или облако недоступно (нет интернета).
    /// </summary>
    public enum MyDocumentsState
    {
        Online,
        NoInternet
    }
}
