namespace BrokerDataClasses
{
    public partial class G47Item
    {
        /// <summary>
        /// Номер части комбинированной ставки, по которой считана строка: 0 - адвалорная, 1 - специфическая.
        /// </summary>
        public int DutyNum { get; set; }

        /// <summary>
        /// Сумма платежа строки до корректировки (КТС).
        /// </summary>
        public decimal PrecedingPaymentAmount { get; set; }

        /// <summary>
        /// Изменение суммы платежа строки корректировкой (КТС).
        /// </summary>
        public decimal ChangeAmount { get; set; }
    }
}
