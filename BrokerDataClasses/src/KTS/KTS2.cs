/*
 * Root of the KTS document. It holds the calculation date and two goody lists, which Assign
 * refills from the declaration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Корректировка таможенной стоимости (КТС).
    /// </summary>
    public partial class KTS2 : BrokerSaveObject
    {
        public DateTime DateCalculate { get; set; }

        public BindingList<KTSGoody2> Goodys { get; set; } = new BindingList<KTSGoody2>();

        /// <summary>
        /// List goods copied from the declaration. Each keeps the TotalGoodyID of its total goody.
        /// </summary>
        public BindingList<KTSGoody2> ListGoodys { get; set; } = new BindingList<KTSGoody2>();
    }
}
