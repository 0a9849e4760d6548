using System.ComponentModel;
using BrokerDataClasses;

namespace Broker.GTD.R2.G21Components
{
    /// <summary>
    /// Графа 21: активное транспортное средство на границе (вторая редакция ДТ): транспортные средства графы, которые правит eG21_R2.
    /// </summary>
    public class eG21R2ViewModel : INotifyPropertyChanged
    {
        private G18 fData;

        public eG21R2ViewModel(G18 data)
        {
            fData = data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public G18 Data
        {
            get { return fData; }
            set
            {
                if (fData == value)
                {
                    return;
                }
                fData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data)));
            }
        }
    }
}
