namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Регистрационный номер корректируемой ДТ (таможенный орган, дата, номер).
        /// </summary>
        public GA DTNumber { get; set; } = new GA();

        /// <summary>
        /// Корректируемая ДТ.
        /// </summary>
        public GTD DT { get; set; }
    }
}
