/*
 * Transit declaration that holds its main-sheet data, regime and goods. Each starts non-null, and
 * the goods sit in a BindingList, so bound lists see additions and removals.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Транзитная декларация (ТД).
    /// </summary>
    public partial class TD : BrokerSaveObject
    {
        public GA gA { get; set; } = new GA();

        public Regime Regime { get; set; } = new Regime();

        public BindingList<TDGoody> Goodys { get; set; } = new BindingList<TDGoody>();
    }
}
