namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Пересчёт графы 47 запрошен кнопкой: перед заменой рассчитанных платежей нужно спросить
        /// пользователя, очищать ли платежи, введённые вручную.
        /// </summary>
        public bool needDialogClearPayments;
    }
}
