namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Метод определения таможенной стоимости товара для ДТС: 2-5, или 61-65 - метод 6 на основе
        /// метода в единицах; 0 - не выбран.
        /// </summary>
        public int DTSMethod { get; set; }
    }
}
