namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class PrintProperty
            {
                /// <summary>
                /// Добавлять к печати экспортной ДТ (режим 40) с товарами ВТО дополнительный информационный лист бухгалтеру.
                /// </summary>
                public static bool ShowMsg_VTOgoodys { get; set; }

                /// <summary>
                /// Информационный лист декларанта отмечен к печати по умолчанию.
                /// </summary>
                public static bool IsCheckedInfolistPrint { get; set; }
            }
        }
    }
}
