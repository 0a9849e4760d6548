#region


#endregion

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Specifies the commands that can be executed on a web view.
    /// </summary>
    public enum WebViewCommandEnum
    {
        /// <summary>
        /// Opens a web view resource.
        /// </summary>
        Open,

        /// <summary>
        /// Closes a web view resource.
        /// </summary>
        Close
    }
}
