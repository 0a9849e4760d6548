using System.ComponentModel;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Папка программы отправки электронных копий (senddtxml.exe лежит рядом с программой).
        /// </summary>
        public static string GetSendXmlDir()
        {
            return Core.FileUtils.GetPath();
        }

        /// <summary>
        /// Имя экземпляра программы в реестре (часть ключа после "Sector\"), с которым делаются резервные копии.
        /// </summary>
        public static string InstanceRegistry { get; set; }

        public static partial class Properties
        {
            public static partial class SaveProperty
            {
                /// <summary>
                /// Окна документов подписываются на изменение настроек сохранения.
                /// </summary>
                public static event PropertyChangedEventHandler PropertyChanged;
            }

            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// XML-шаблон электронной копии книжки МДП.
                /// </summary>
                public static string GetPathMDP()
                {
                    return Core.FileUtils.GetPath() + @"Templates\MDP.xml";
                }
            }
        }
    }
}
