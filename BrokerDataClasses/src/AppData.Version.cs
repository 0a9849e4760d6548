using System.Reflection;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Версия программы: версия запущенной сборки («1.9.0.12»).
        /// </summary>
        public static string VERSION { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

        /// <summary>
        /// Версия без номера сборки («1.9.0»); null, если версия не известна.
        /// </summary>
        public static string ShortVERSION()
        {
            if (VERSION == null)
            {
                return null;
            }
            string[] parts = VERSION.Split('.');
            return string.Join(".", parts, 0, parts.Length < 3 ? parts.Length : 3);
        }
    }
}
