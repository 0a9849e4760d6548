namespace BrokerDataClasses
{
    /// <summary>
    /// Виды документов в таблице GTD (GTD.fDocTypeID).
    /// </summary>
    public static class DocType
    {
        /// <summary>
        /// Декларация на товары.
        /// </summary>
        public const int DT = 2;
    }
}
