using System;
using System.IO;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Каталоги теневого пересчёта гр.47: очередь заданий, взятые в работу и сохранённые с расхождением.
    /// </summary>
    public static class G47ShadowPaths
    {
        public static string Root { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Broker", "G47Shadow");

        /// <summary>Задания, которые ещё пишутся.</summary>
        public static string Incoming
        {
            get { return Path.Combine(Root, "incoming"); }
        }

        /// <summary>Задания, ждущие сверки (каталог на задание).</summary>
        public static string Queue
        {
            get { return Path.Combine(Root, "queue"); }
        }

        /// <summary>Задания, взятые в работу.</summary>
        public static string Taken
        {
            get { return Path.Combine(Root, "taken"); }
        }

        /// <summary>Задания, сверка которых не сошлась или упала (с файлом result.json).</summary>
        public static string Failed
        {
            get { return Path.Combine(Root, "failed"); }
        }
    }
}
