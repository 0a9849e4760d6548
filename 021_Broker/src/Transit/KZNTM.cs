/*
 * Holds one catalog entry for the restriction sign selector: its code, names, category and a flag
 * for multiple choice. Setting G37 also rebuilds G37List, and IsSelected raises PropertyChanged so
 * that bound check boxes follow selections made in code.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Broker.Transit
{
    public class KZNTM : INotifyPropertyChanged
    {
        public string NTM_code { get; set; }

        private string _g37;

        public string G37
        {
            get => _g37;
            set
            {
                _g37 = value;
                // Turns the text into match prefixes: lowercased, spaces and every "x" removed,
                // then split on commas, so " 40, 4X" gives ["40", "4"]. A null or empty value
                // leaves G37List as it was.
                if (!string.IsNullOrEmpty(value))
                {
                    G37List = value.ToLower().Replace(" ", "").Replace("x", "").Split(',').ToList();
                }
            }
        }

        public List<string> G37List { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public bool NTM_MUL { get; set; }

        public string NTM_CAT { get; set; }

        private bool _isSelected = false;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public override string ToString()
        {
            return NTM_code + " - " + Name + " - " + G37;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
