namespace BrokerDataClasses
{
    /// <summary>
    /// Каталоги образа справочников.
    /// </summary>
    public interface ICatalogsFacade
    {
        IKzntmService Kzntm { get; }
    }
}
