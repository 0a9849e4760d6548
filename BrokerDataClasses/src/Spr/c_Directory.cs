namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Номера справочников, которые открывают окна товаров.
    /// </summary>
    public static class c_Directory
    {
        /// <summary>Единицы измерения (тот же справочник, что открывает перечень товаров ДТ).</summary>
        public const int UnitsOfQuantity = 2;
    }
}
