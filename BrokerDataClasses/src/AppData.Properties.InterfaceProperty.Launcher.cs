using System;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class InterfaceProperty
            {
                /// <summary>
                /// До этой даты мастер резервного копирования на съёмный носитель не предлагается.
                /// </summary>
                public static DateTime DontShowBackUpOneMonth { get; set; }
            }
        }
    }
}
