namespace Cloud.Dto
{
    /// <summary>
    /// Implicit order matters only through the explicit numbers given.
    /// </summary>
    public enum GoodsDescriptionKind
    {
        /// <summary>
        /// Свободный ввод
        /// </summary>
        Goods = 0,

        /// <summary>
        /// Справочный ввод автомобилей
        /// </summary>
        Automobile = 1,

        /// <summary>
        /// Составное наименование
        /// </summary>
        Combined = 2
    }
}
