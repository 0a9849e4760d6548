using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    /// <summary>
    /// Backs the goods condition panel (box 31.6 of resolution 2): the edited GoodsCondition, the
    /// letter casing of its fields and the check of an entered commodity code.
    /// </summary>
    public class eGoodsConditionsR2ViewModel : INotifyPropertyChanged
    {
        private CharacterCasing _characterCasing;

        public eGoodsConditionsR2ViewModel(GoodsCondition goodsCondition)
        {
            GoodsCondition = goodsCondition;
            SetCharacterCasing();
            ValidateTNVEDCodeCommand = new RelayCommand(param => ValidateTNVEDCode((ValidationEventArgs)param), param => param is ValidationEventArgs);
        }

        public GoodsCondition GoodsCondition { get; }

        public CharacterCasing CharacterCasing
        {
            get { return _characterCasing; }
            set
            {
                if (_characterCasing == value)
                    return;
                _characterCasing = value;
                OnPropertyChanged(nameof(CharacterCasing));
            }
        }

        /// <summary>
        /// Takes an event's ValidationEventArgs; an empty code passes, any other must be 10 digits.
        /// </summary>
        public ICommand ValidateTNVEDCodeCommand { get; }

        public void SetCharacterCasing()
        {
            CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
        }

        private static void ValidateTNVEDCode(ValidationEventArgs e)
        {
            string code = e.Value as string;
            if (string.IsNullOrEmpty(code) || (code.Length == 10 && code.All(char.IsDigit)))
                return;

            e.IsValid = false;
            e.ErrorContent = "Код ТН ВЭД должен состоять из 10 цифр";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
