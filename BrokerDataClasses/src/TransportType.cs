namespace BrokerDataClasses
{
    /// <summary>
    /// Вид переноса документа в файле (атрибут FileType заголовка Root).
    /// </summary>
    public enum TransportType
    {
        XDome
    }
}
