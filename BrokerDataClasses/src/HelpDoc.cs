namespace BrokerDataClasses
{
    /// <summary>
    /// Инструкция по заполнению декларации: на импорт или на экспорт.
    /// </summary>
    public enum HelpDoc
    {
        HelpImport,
        HelpExport,
    }
}
