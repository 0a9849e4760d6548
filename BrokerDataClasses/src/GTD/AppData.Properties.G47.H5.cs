namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class G47
            {
                /// <summary>
                /// После загрузки электронной копии ДТ (XML для АСТАНА) включаются авторасчёт графы B и
                /// графы 47 и автозаполнение документов графы 44.
                /// </summary>
                public static bool G47EnableAutocalcAfterImportingXmlFromAstana { get; set; }
            }
        }
    }
}
