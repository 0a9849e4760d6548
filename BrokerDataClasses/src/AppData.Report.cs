using RepoLibrary;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Печатные шаблоны программы; документы печатаются по ним.
        /// </summary>
        public static Report Report { get; set; } = new Report();
    }
}
