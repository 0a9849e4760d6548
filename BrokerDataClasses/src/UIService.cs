namespace BrokerDataClasses
{
    /// <summary>
    /// Связь расчётов с интерфейсом программы.
    /// </summary>
    public static partial class UIService
    {
        /// <summary>
        /// Можно показывать окна и обращаться к пользователю (false в режиме без интерфейса).
        /// </summary>
        public static bool CanInteract { get; set; } = true;
    }
}
