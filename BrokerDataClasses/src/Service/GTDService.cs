namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Службы документов ДТ.
    /// </summary>
    public static partial class GTDService
    {
        /// <summary>
        /// Журнал программы (Core).
        /// </summary>
        public static class Logger
        {
            public static Core.Logger GetLogger()
            {
                return STS.Info.LoggerFactory.GetLogger();
            }
        }
    }
}
