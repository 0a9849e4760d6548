/*
 * Backs a dialog for choosing one container width/height record and one container length record
 * from two lists sorted by code. The constructor can preselect an entry in each list by code. Each
 * selection setter raises change notices for its text summary and for IsOkEnabled, which gates
 * OKCommand. OK and Cancel both end by firing RequestCloseEvent with true or false, and Cancel
 * first clears both selections, so a caller reading them after a cancel gets null. SearchString
 * feeds FilterString, a Contains expression over the Code column.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    public class ContainerSizesDictionaryViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Fired by OK with true and by Cancel with false. RequestClose calls it directly, so a
        /// handler must be attached before either command runs.
        /// </summary>
        public event Action<bool> RequestCloseEvent;

        #region public properties

        public List<sprContainerHeightsWidthsRec> ContainerHeightsWidthsElements { get; private set; }

        private sprContainerHeightsWidthsRec _selectedWidthHeight;
        public sprContainerHeightsWidthsRec SelectedWidthHeight
        {
            get
            {
                return _selectedWidthHeight;
            }
            set
            {
                // An equal reference returns here, so assigning the same record again raises no
                // notices.
                if (_selectedWidthHeight == value)
                    return;
                _selectedWidthHeight = value;
                OnPropertyChanged("SelectedWidthHeight");
                OnPropertyChanged("SelectedWidthHeightStrView");
                OnPropertyChanged("IsOkEnabled");
            }
        }

        public string SelectedWidthHeightStrView
        {
            get
            {
                // Example: Code "A", width 100 and height 200 give "A | 100 | 200 ", with a
                // trailing space. No selection gives an empty string.
                return SelectedWidthHeight != null ? $"{SelectedWidthHeight.Code} | {SelectedWidthHeight.WidthMillimeters} | {SelectedWidthHeight.HeightMillimeters} " : string.Empty;
            }
        }

        public List<sprContainerLengthsRec> ContainerLengthsElements { get; private set; }

        private sprContainerLengthsRec _selectedLength;
        public sprContainerLengthsRec SelectedLength
        {
            get
            {
                return _selectedLength;
            }
            set
            {
                if (_selectedLength == value)
                    return;
                _selectedLength = value;
                OnPropertyChanged("SelectedLength");
                OnPropertyChanged("SelectedLengthStrView");
                OnPropertyChanged("IsOkEnabled");
            }
        }

        public string SelectedLengthStrView
        {
            get
            {
                return SelectedLength != null ? $"{SelectedLength.Code} | {SelectedLength.LengthMillimeters}" : string.Empty;
            }
        }

        public bool IsOkEnabled
        {
            get
            {
                // Both selections are required. Cancel clears them, which also turns this false.
                return SelectedLength != null && SelectedWidthHeight != null;
            }
        }

        #region Поиск

        private string _searchString;
        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                if (_searchString == value)
                    return;
                _searchString = value;
                OnPropertyChanged("SearchString");
                OnPropertyChanged("FilterString");
            }
        }

        public string FilterString
        {
            get
            {
                // Single quotes are doubled so the search text stays one quoted literal: O'K
                // becomes Contains([Code], 'O''K'). A null search gives an empty literal.
                return $"Contains([Code], '{SearchString?.Replace("'", "''")}')";
            }
        }

        #endregion Поиск

        #endregion public properties

        #region Commands

        public ICommand OKCommand { get; }

        public ICommand CancelCommand { get; }

        #endregion Commands

        public ContainerSizesDictionaryViewModel(IEnumerable<sprContainerHeightsWidthsRec> containerHeightsWidthsElements, IEnumerable<sprContainerLengthsRec> containerLengthsElements, string selectedLengthCode = null, string selectedWidhtHeightCode = null)
        {
            // The list is sorted by code, but the preselection below searches the input sequence.
            // A code that matches no entry leaves the selection null.
            ContainerHeightsWidthsElements = containerHeightsWidthsElements.OrderBy(x => x.Code).ToList();
            OnPropertyChanged(nameof(ContainerHeightsWidthsElements));

            if (selectedWidhtHeightCode != null)
            {
                var selectedWidthHeightElement = containerHeightsWidthsElements.FirstOrDefault(x => x.Code == selectedWidhtHeightCode);
                if (selectedWidthHeightElement != null)
                    SelectedWidthHeight = selectedWidthHeightElement;
            }

            ContainerLengthsElements = containerLengthsElements.OrderBy(x => x.Code).ToList();
            OnPropertyChanged(nameof(ContainerLengthsElements));

            if (selectedLengthCode != null)
            {
                var selectedLengthElement = containerLengthsElements.FirstOrDefault(x => x.Code == selectedLengthCode);
                if (selectedLengthElement != null)
                    SelectedLength = selectedLengthElement;
            }

            // The CanExecute predicate reads IsOkEnabled, so OK stays unavailable until both a
            // length and a width/height are chosen.
            OKCommand = new RelayCommand(param => OK(), param => IsOkEnabled);
            CancelCommand = new RelayCommand(param => Cancel());
        }

        public void OK()
        {
            RequestClose(true);
        }

        public void Cancel()
        {
            // Clearing runs before the close notice, so handlers of RequestCloseEvent already see
            // null selections.
            SelectedLength = null;
            SelectedWidthHeight = null;
            RequestClose(false);
        }

        private void RequestClose(bool dialogResult)
        {
            RequestCloseEvent.Invoke(dialogResult);
        }

        #region INotifyPropertyChanged implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged implementation
    }
}
