using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запрос выбора ставки (Rates.ChooseRate): вид ставки и ставки, из которых выбирают.
    /// </summary>
    public class RateChoiceRequest
    {
        public RateType RateType { get; set; }

        public BindingList<RateInfo> Rates { get; set; }
    }
}
