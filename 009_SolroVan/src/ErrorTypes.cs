namespace SolroVan
{
    /// <summary>
    /// None is first and therefore the default value, zero.
    /// </summary>
    public enum ErrorTypes
    {
        /// <summary>
        /// No errors in the document.
        /// </summary>
        None,

        /// <summary>
        /// Critical errors are environmental and can break the document entirely.
        /// </summary>
        Critical,

        /// <summary>
        /// Warnings are mostly data issues that are reported without
        /// breaking the file. These are things that could be edited.
        /// </summary>
        Warning
    }
}
