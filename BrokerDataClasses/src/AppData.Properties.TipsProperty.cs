namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Подсказки, которые пользователь может закрыть насовсем.
            /// </summary>
            public static partial class TipsProperty
            {
                /// <summary>
                /// Показывать подсказку об удостоверении личности в справочнике участников ВЭД.
                /// </summary>
                public static bool IsDlgParticipantsVEDIdentityCardTipVisible { get; set; } = true;
            }
        }
    }
}
