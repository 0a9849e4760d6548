/*
 * Bindable status-bar state for the open declaration's sync: each property setter goes through
 * Set, which stores the value and raises PropertyChanged with the property's own name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Состояние синхронизации открытой декларации для строки состояния главного окна.
    /// </summary>
    public class DeclarationSyncInfo : INotifyPropertyChanged
    {
        private string fStatusText;
        private string fIconSource;
        private bool fIsBlinking;
        private bool fIsVisible;
        /// <summary>
        /// Starts at default(DateTime), which is DateTime.MinValue, the documented value for no
        /// sync yet.
        /// </summary>
        private DateTime fLastCompletedSync;

        public event PropertyChangedEventHandler PropertyChanged;

        public string StatusText { get => fStatusText; set => Set(ref fStatusText, value); }

        public string IconSource { get => fIconSource; set => Set(ref fIconSource, value); }

        public bool IsBlinking { get => fIsBlinking; set => Set(ref fIsBlinking, value); }

        public bool IsVisible { get => fIsVisible; set => Set(ref fIsVisible, value); }

        /// <summary>
        /// Время последней удачной синхронизации (DateTime.MinValue - ее еще не было).
        /// </summary>
        public DateTime LastCompletedSync { get => fLastCompletedSync; set => Set(ref fLastCompletedSync, value); }

        /// <summary>
        /// The name comes from CallerMemberName, for example IsBlinking when called from that
        /// setter; there is no equality check, so assigning the current value still notifies.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
