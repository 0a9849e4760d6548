using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Транзитная декларация (ТД).
    /// </summary>
    public partial class TD : SaveObject
    {
        public GA gA { get; set; } = new GA();

        public Regime Regime { get; set; } = new Regime();

        public List<TDGoody> Goodys { get; set; } = new List<TDGoody>();
    }
}
