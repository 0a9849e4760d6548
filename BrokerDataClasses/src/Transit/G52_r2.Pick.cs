/*
 * Handles a pick from the no-guarantee-causes dictionary by copying the record's Code into
 * NoGuaranteeCauseCode and notifying bindings.
 */
using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Transit
{
    public partial class G52_r2
    {
        /// <summary>
        /// Выбор причины непредоставления обеспечения из справочника: её код.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprNoGuaranteeCausesRec cause)
            {
                NoGuaranteeCauseCode = cause.Code;
                DoPropertyChanged(nameof(NoGuaranteeCauseCode));
            }
            else
            {
                // Any other source type, null included, goes to the base Assign.
                base.Assign(source);
            }
        }
    }
}
