using BrokerDataClasses;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    /// <summary>
    /// Backs the excise stamps panel (box 31.4 of resolution 2) for one Excise object.
    /// </summary>
    public class eExciseR2ViewModel
    {
        public eExciseR2ViewModel(Excise excise)
        {
            Excise = excise;
        }

        public Excise Excise { get; }
    }
}
