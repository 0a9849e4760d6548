/*
 * Stores the procedure's direction and code in backing fields. The setters call OnProcedureChanged
 * only when the value actually differs, so goods get procedure defaults only on a real change.
 */
using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Таможенная процедура документа.
    /// </summary>
    public partial class Regime
    {
        private Direction fDirection;

        private string fRegimeCode;

        public Direction Direction
        {
            get { return fDirection; }
            set
            {
                Direction previous = fDirection;
                fDirection = value;
                if (previous != value)
                {
                    // Passes the old direction with the unchanged code, so the handler receives
                    // the procedure as it was before this assignment.
                    OnProcedureChanged(previous, fRegimeCode);
                }
            }
        }

        public string RegimeCode
        {
            get { return fRegimeCode; }
            set
            {
                string previous = fRegimeCode;
                fRegimeCode = value;
                if (previous != value)
                {
                    // Pairs the old code with the current direction. Assign sets Direction first,
                    // so a change of both values fires this handler twice.
                    OnProcedureChanged(fDirection, previous);
                }
            }
        }

        public string Feature { get; set; }
    }
}
