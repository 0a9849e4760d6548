namespace BrokerDataClasses
{
    /// <summary>
    /// Окно, в котором открыты документы (главное окно программы). Членов, которые бы вызывали через этот
    /// интерфейс, в репозитории нет.
    /// </summary>
    public interface IOpenDocuments
    {
    }
}
