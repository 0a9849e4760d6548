namespace BrokerDataClasses
{
    /// <summary>
    /// Сборка программы (выпуск, разработка, тестовая, локальная...).
    /// </summary>
    public enum BuildType
    {
        Main,
        Prod,
        Dev,
        Debug,
        Local,
        Test,
        SectorDialog
    }
}
