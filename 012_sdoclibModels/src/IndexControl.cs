using System.ComponentModel;

namespace ExpImpMaster.Controls
{
    /// <summary>
    /// Progress of an export or import as the library reports it: the current text and
    /// percentage, for the host window to show.
    /// </summary>
    public class IndexControl : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string CurrentProgressText { get; private set; }

        public int CurrentProgressPercentage { get; private set; }

        public void SetCurrentProgressText(string text)
        {
            CurrentProgressText = text;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentProgressText)));
        }

        public void SetCurrentProgressPercentage(int percentage)
        {
            CurrentProgressPercentage = percentage;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentProgressPercentage)));
        }
    }
}
