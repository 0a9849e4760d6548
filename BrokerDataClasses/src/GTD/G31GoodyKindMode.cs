namespace BrokerDataClasses
{
    /// <summary>
    /// Вид товара графы 31 (G31.GoodyKindMode); значения идут подряд с 0, как пункты выбора в редакторе графы.
    /// </summary>
    public enum G31GoodyKindMode
    {
        /// <summary>Вид не указан.</summary>
        None = 0,

        /// <summary>УЧ: описание с видом товара (наименование и производитель по позициям).</summary>
        УЧ = 1,

        /// <summary>ТИ.</summary>
        TI = 2,

        /// <summary>Транспортные средства: количество - сумма объёмов двигателей.</summary>
        Avto = 3,

        GoodyKind = УЧ,

        G31GoodyManufacturerDecryption = УЧ,

        AUTO = Avto,
    }
}
