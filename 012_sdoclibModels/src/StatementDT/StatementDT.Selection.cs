using Newtonsoft.Json;

namespace sdoc_lib.Models.StatementDT
{
    public partial class StatementDT
    {
        private bool _IsSelected;

        /// <summary>
        /// Chosen for export in the data manager's filter (not a column, not exported).
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected == value)
                    return;
                _IsSelected = value;
                SendPropertyChanged("IsSelected");
            }
        }
    }
}
