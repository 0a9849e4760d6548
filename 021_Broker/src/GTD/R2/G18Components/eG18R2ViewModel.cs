using System.ComponentModel;
using BrokerDataClasses;

namespace Broker.GTD.R2.G18Components
{
    /// <summary>
    /// Графа 18: транспортное средство при прибытии/отправлении (вторая редакция ДТ): транспортные средства графы, которые правит eG18_R2.
    /// </summary>
    public class eG18R2ViewModel : INotifyPropertyChanged
    {
        private G18 fData;

        public eG18R2ViewModel(G18 data)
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
