namespace RepoLibrary
{
    using System;

    /// <summary>
    /// Аргументы события PrintStart
    /// </summary>
    public class PrintStartEventArgs : EventArgs
    {
        /// <summary>
        /// When set to true by a handler, printing stops before the print dialog is shown.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
