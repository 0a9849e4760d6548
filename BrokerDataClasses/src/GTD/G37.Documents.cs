using System.ComponentModel;

namespace BrokerDataClasses
{
    public partial class G37 : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Третья часть графы 37: код особенности.</summary>
        public string G37_3 { get; set; }

        /// <summary>Сообщает форме, что часть графы надо перечитать (смена стиля полей 34 и 37 ТД).</summary>
        public void DoPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
