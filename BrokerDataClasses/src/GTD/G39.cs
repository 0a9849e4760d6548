/*
 * Quota remainders of box 39 in its unit of measure (code and name); the currency counterparts sit
 * in the sibling partial.
 */
using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 39: квота.
    /// </summary>
    public partial class G39 : Sector.Core.SaveObject
    {
        public decimal OstUnit { get; set; }

        public string CodeUnit { get; set; }

        public string NameUnit { get; set; }

        public decimal Rest4Writeoff { get; set; }
    }
}
