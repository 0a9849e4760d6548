using System.Reflection;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Имя программы для сетевых справок: имя запущенной сборки.
        /// </summary>
        public static string AppName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name;
    }
}
