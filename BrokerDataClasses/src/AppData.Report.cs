using RepoLibrary;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Печатные шаблоны программы; документы печатаются по ним.
        /// </summary>
        public static Report Report { get; set; } = new Report();

        /// <summary>
        /// Папка печатных шаблонов рядом с программой (их правит редактор шаблонов 038).
        /// </summary>
        public static string ReportFolder
        {
            get { return System.IO.Path.Combine(Core.FileUtils.GetPath(), "Reports"); }
        }

        /// <summary>
        /// Читает печатные шаблоны программы из ReportFolder в Report; вызывается при запуске программы.
        /// </summary>
        public static void LoadReport()
        {
            Report report = new Report();
            report.Load(ReportFolder);
            Report = report;
        }
    }
}
