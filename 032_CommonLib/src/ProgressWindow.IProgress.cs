namespace CommonLib
{
    /// <summary>
    /// The window reports a long operation as the status bar does (Core.IProgress): the title becomes its message.
    /// </summary>
    public partial class ProgressWindow : Core.IProgress
    {
        public void BeginProgressBar(string title)
        {
            SetText(title);
            SetValue(0);
        }

        public void EndProgressBar()
        {
            SetValue(100);
        }
    }
}
