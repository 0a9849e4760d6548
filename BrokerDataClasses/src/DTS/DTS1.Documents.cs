using System.ComponentModel;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Графы ДТС-1, которые правят её страницы.
    /// </summary>
    public partial class DTS1
    {
        /// <summary>Товары ДТС.</summary>
        public BindingList<GoodyCost> Goodys { get; set; } = new BindingList<GoodyCost>();
    }
}
