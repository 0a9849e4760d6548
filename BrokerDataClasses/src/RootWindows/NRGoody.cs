namespace BrokerDataClasses
{
    /// <summary>
    /// Строка окна мер нетарифного регулирования: мера, товар и направление (1 - вывоз, 2 - ввоз).
    /// </summary>
    public class NRGoody
    {
        public NonTarifRegulationItem NRItem { get; set; }

        public NRGoodyInfo Goody { get; } = new NRGoodyInfo();

        public int Direction { get; set; }

        /// <summary>
        /// Копирует меру, направление, код и номера товаров из source.
        /// </summary>
        public void Assign(NRGoody source)
        {
            NRItem = source.NRItem;
            Direction = source.Direction;
            Goody.GoodyCode = source.Goody.GoodyCode;
            Goody.GoodyNumList.Clear();
            Goody.GoodyNumList.AddRange(source.Goody.GoodyNumList);
        }
    }
}
