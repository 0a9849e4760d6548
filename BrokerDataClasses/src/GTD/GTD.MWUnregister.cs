namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Вызов без флага (главное окно перед загрузкой другой ДТ): то же, что UnregisterEventHandlers(true).
        /// </summary>
        public void UnregisterEventHandlers()
        {
            UnregisterEventHandlers(true);
        }
    }
}
