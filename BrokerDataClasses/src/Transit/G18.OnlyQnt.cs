/*
 * Adds the OnlyQnt flag to G18, raising a change notification on every set, and wraps the base
 * DoPropertyChanged in a public method.
 */
namespace BrokerDataClasses.Transit
{
    public partial class G18
    {
        private bool fOnlyQnt;

        /// <summary>
        /// Графа 21 ДТ: указывается только количество транспортных средств.
        /// </summary>
        public bool OnlyQnt
        {
            get { return fOnlyQnt; }
            set
            {
                fOnlyQnt = value;
                // The notification fires even when the new value equals the old one.
                DoPropertyChanged(nameof(OnlyQnt));
            }
        }

        public new void DoPropertyChanged(string propertyName)
        {
            base.DoPropertyChanged(propertyName);
        }
    }
}
