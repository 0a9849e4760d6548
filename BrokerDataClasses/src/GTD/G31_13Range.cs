using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Диапазон кодов маркировки графы 31.13: первый и последний код и признак АТК. Смена
    /// признака сообщается через PropertyChanged.
    /// </summary>
    public class G31_13Range : SaveObject
    {
        private bool fIsATK;

        public string First { get; set; }

        public string Second { get; set; }

        public bool IsATK
        {
            get { return fIsATK; }
            set
            {
                if (fIsATK == value) return;
                fIsATK = value;
                DoPropertyChanged(nameof(IsATK));
            }
        }
    }
}
