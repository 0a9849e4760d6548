namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// Наступил переход на формат ДТ3 (КТС выгружается по шаблону 5.1.0).
                /// </summary>
                public static bool IsTransitionPeriodDateDT3 { get; set; }

                // XML-шаблоны электронных копий форм (папка Templates программы; имена файлов выбраны по образцу
                // шаблона ДТ: самих шаблонов в репозитории нет).

                public static string GetPathKDT()
                {
                    return Core.FileUtils.GetPath() + @"Templates\kdttesadout.xml";
                }

                public static string GetPathKDTKTS()
                {
                    return Core.FileUtils.GetPath() + @"Templates\kdtktstesadout.xml";
                }

                public static string GetPathDTS1()
                {
                    return Core.FileUtils.GetPath() + @"Templates\dts1tesadout.xml";
                }

                public static string GetPathDTS2()
                {
                    return Core.FileUtils.GetPath() + @"Templates\dts2tesadout.xml";
                }
            }
        }
    }
}
