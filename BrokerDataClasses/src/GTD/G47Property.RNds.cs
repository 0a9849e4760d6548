namespace BrokerDataClasses
{
    public partial class G47Property
    {
        /// <summary>
        /// Ставка НДС по умолчанию берётся из настроек (NDS), а не по дате расчёта.
        /// </summary>
        public bool UseCustomNDS { get; set; }

        /// <summary>
        /// Ставка НДС из настроек, %.
        /// </summary>
        public decimal NDS { get; set; }

        public bool IsNDS8 { get; set; }
    }
}
