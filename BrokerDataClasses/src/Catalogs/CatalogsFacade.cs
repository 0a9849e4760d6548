namespace BrokerDataClasses
{
    /// <summary>
    /// Каталоги образа справочников SQLite (файл AppData.CatalogsImageFullPath).
    /// </summary>
    public class CatalogsFacade : ICatalogsFacade
    {
        public CatalogsFacade(string imagePath)
        {
            Kzntm = new KzntmService(imagePath);
        }

        public IKzntmService Kzntm { get; }
    }
}
