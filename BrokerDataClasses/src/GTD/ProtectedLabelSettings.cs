using System.ComponentModel;
using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Настройки защищённой метки декларанта: код и видимость его поля на странице ДТ.
    /// </summary>
    public class ProtectedLabelSettings : INotifyPropertyChanged
    {
        private string fProtectedLabelCode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Код защищённой метки декларанта.</summary>
        public string ProtectedLabelCode
        {
            get { return fProtectedLabelCode; }
            set
            {
                fProtectedLabelCode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProtectedLabelCode)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Visibility_of_code)));
            }
        }

        /// <summary>
        /// Поле кода показывается, когда код задан.
        /// </summary>
        public Visibility Visibility_of_code
        {
            get { return string.IsNullOrEmpty(fProtectedLabelCode) ? Visibility.Collapsed : Visibility.Visible; }
        }
    }
}
