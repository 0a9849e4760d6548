namespace CommonLib
{
    /// <summary>
    /// Specifies the state shown by the cloud database network window.
    /// </summary>
    public enum CloudDbNetworkWindowState
    {
        /// <summary>
        /// The window is loading.
        /// </summary>
        Loading,

        /// <summary>
        /// The operation succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// The operation failed.
        /// </summary>
        Error
    }
}
