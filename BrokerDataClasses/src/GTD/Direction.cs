namespace BrokerDataClasses
{
    /// <summary>
    /// Направление перемещения документа.
    /// </summary>
    public enum Direction
    {
        Import,
        Export,
        Back,
        ZeroDeclaration,
        Экспорт = Export,
        export = Export,

        /// <summary>Вывоз.</summary>
        В = Export,

        /// <summary>Направление не задано.</summary>
        None = -1,
    }
}
