namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class PrintProperty
            {
                /// <summary>Печатать номер документа (NumID) на листах.</summary>
                public static bool PrintNumID { get; set; }

                /// <summary>Печатать графу А.</summary>
                public static bool PrintGA { get; set; }

                /// <summary>Печатать суммы граф 12, 22, 42, 45, 46 с двумя знаками после запятой (и нулями).</summary>
                public static bool Print_G12_22_42_45_46_Nulls { get; set; }

                /// <summary>
                /// Формат веса граф 35 и 38: с нулями после запятой (три знака), если так печатаются суммы;
                /// иначе только значащие знаки.
                /// </summary>
                public static string g35_38Print0_patern(decimal value)
                {
                    return Print_G12_22_42_45_46_Nulls ? "0.000" : "0.###";
                }
            }
        }
    }
}
