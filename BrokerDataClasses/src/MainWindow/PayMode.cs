namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Платная функция, которой считается текущая операция (выгрузка электронной копии с ФЛК...):
    /// PayMode.Slot.Begin(mode) отмечает её на время блока using.
    /// </summary>
    public sealed class PayMode
    {
        public static readonly PayMode ElCopyWithFlk = new PayMode();

        /// <summary>
        /// Текущая платная функция.
        /// </summary>
        public static PayModeSlot Slot { get; } = new PayModeSlot();

        private PayMode()
        {
        }
    }
}
