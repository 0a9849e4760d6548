using System.ComponentModel;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// Пользователь в выборе для отчёта; Checked - его данные попадают в отчёт.
    /// </summary>
    public partial class ReportUser : INotifyPropertyChanged
    {
        private bool fChecked;

        public string Name { get; set; }

        public bool Checked
        {
            get { return fChecked; }
            set
            {
                if (fChecked == value)
                    return;
                fChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Checked"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
