namespace Cloud.Dto
{
    /// <summary>
    /// Направление ВЭД
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// None is the default for an unset value.
        /// </summary>
        None = 0,

        /// <summary>
        /// Импорт
        /// </summary>
        Import = 1,

        /// <summary>
        /// Экспорт
        /// </summary>
        Export = 2,

        /// <summary>
        /// Транзит
        /// </summary>
        Transit = 3,

        /// <summary>
        /// Транзит с изменением вида транспорта
        /// </summary>
        TransitMPO = 4,

        /// <summary>
        /// Дополнение к транзиту
        /// </summary>
        TransitMDP = 5,

        /// <summary>
        /// Обратное направление (Back программы; номер выбран здесь)
        /// </summary>
        Back = 6,

        /// <summary>
        /// Нулевая декларация (ZeroDeclaration программы; номер выбран здесь)
        /// </summary>
        ZeroDeclaration = 7
    }
}
