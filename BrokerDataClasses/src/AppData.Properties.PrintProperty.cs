using System.ComponentModel;
using System.Windows.Controls;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки ввода и печати полей документа. Смена настройки сообщается через
            /// PropertyChanged (имя свойства).
            /// </summary>
            public static partial class PrintProperty
            {
                private static bool fAllowLowerCase;

                public static event PropertyChangedEventHandler PropertyChanged;

                /// <summary>
                /// Разрешены строчные буквы в полях документа.
                /// </summary>
                public static bool AllowLowerCase
                {
                    get { return fAllowLowerCase; }
                    set
                    {
                        if (fAllowLowerCase == value) return;
                        fAllowLowerCase = value;
                        PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(AllowLowerCase)));
                    }
                }

                /// <summary>
                /// Регистр ввода полей: без строчных букв - только прописные.
                /// </summary>
                public static CharacterCasing GetCharacterCasing()
                {
                    return AllowLowerCase ? CharacterCasing.Normal : CharacterCasing.Upper;
                }
            }
        }
    }
}
