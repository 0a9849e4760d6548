/*
 * Wraps an ELFunction with a checkable flag whose changes raise PropertyChanged, so bound views
 * can track selection.
 */
using BrokerDataClasses;
using System.ComponentModel;

namespace Configurator
{
    class FunctionInfo : INotifyPropertyChanged
    {
        public ELFunction Function { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        bool fIsChecked;
        public bool IsChecked
        {
            get { return fIsChecked; }
            set
            {
                // Setting an unchanged value returns early, so no event fires.
                if (fIsChecked == value)
                    return;
                fIsChecked = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
    }
}
