namespace BrokerDataClasses
{
    public partial class G47Item
    {
        /// <summary>
        /// Ставка, как она показывается в графе 47 (с единицей или знаком %).
        /// </summary>
        public string RateDisplayed { get; set; }

        /// <summary>
        /// Первая (адвалорная) составляющая комбинированной ставки.
        /// </summary>
        public string ElRate1 { get; set; }

        /// <summary>
        /// Вторая (специфическая) составляющая комбинированной ставки.
        /// </summary>
        public string ElRate2 { get; set; }
    }
}
