/*
 * Holds one IsWorking flag that starts true, and every set raises PropertyChanged with its name so
 * that bound views refresh.
 */
using System.ComponentModel;

namespace Broker
{
    public class DatabaseOptimizationWindowViewModel : INotifyPropertyChanged
    {
        #region IsWorking
        private bool isWorking = true;
        public bool IsWorking
        {
            get { return isWorking; }
            set { isWorking = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsWorking")); }
        }
        #endregion
        /// <summary>
        /// The empty delegate lets the setter raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public DatabaseOptimizationWindowViewModel()
        {
        }
    }
}
