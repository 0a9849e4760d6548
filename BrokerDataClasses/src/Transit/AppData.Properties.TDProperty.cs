using System.ComponentModel;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки транзитной декларации: видимость и печать граф 34 и 37, печать БИН/ИТН,
            /// станция МПП по умолчанию, что печатать в описи документов. Смена сообщается через
            /// PropertyChanged (имя свойства).
            /// </summary>
            public static class TDProperty
            {
                private static bool fTDVisible34And37 = true;

                public static event PropertyChangedEventHandler PropertyChanged;

                /// <summary>Графы 34 и 37 видны в товаре ТД.</summary>
                public static bool TDVisible34And37
                {
                    get { return fTDVisible34And37; }
                    set
                    {
                        if (fTDVisible34And37 == value) return;
                        fTDVisible34And37 = value;
                        PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(TDVisible34And37)));
                    }
                }

                public static bool TDPrint34 { get; set; } = true;

                public static bool TDPrint37 { get; set; } = true;

                /// <summary>Печатать БИН/ИТН отправителя и получателя.</summary>
                public static bool TDPrintBIN_ITN { get; set; } = true;

                /// <summary>Станция МПП, подставляемая в новые ТД.</summary>
                public static string MPP_stationDef { get; set; }

                /// <summary>Опись: код документа.</summary>
                public static bool opisPrnt1 { get; set; } = true;

                /// <summary>Опись: номер декларации.</summary>
                public static bool opisPrnt2 { get; set; } = true;

                /// <summary>Опись: перевозчик.</summary>
                public static bool opisPrnt3 { get; set; } = true;

                /// <summary>Опись: декларант.</summary>
                public static bool opisPrnt4 { get; set; } = true;

                /// <summary>Опись: ФИО заполнившего.</summary>
                public static bool opisPrnt5 { get; set; } = true;
            }
        }
    }
}
