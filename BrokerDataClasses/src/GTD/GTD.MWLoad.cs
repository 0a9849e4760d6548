namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Правка запрещена: документ чужого пользователя или другого владельца (БИН).
        /// </summary>
        public bool IsEditRestricted { get; set; }

        /// <summary>
        /// Идёт создание новой ДТ (заполнение значениями по умолчанию).
        /// </summary>
        public bool IsCreatingNewDT { get; set; }

        /// <summary>
        /// Товары хранятся в новом формате.
        /// </summary>
        public bool IsNewFormatGoodys { get; set; }

        /// <summary>
        /// Можно показать предложение сервиса (новая ДТ).
        /// </summary>
        public bool AllowShowPromotion { get; set; }
    }
}
