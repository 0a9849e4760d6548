/*
 * Holds one DevExpress filter criterion in a public, settable field.
 */
using DevExpress.Data.Filtering;

namespace Broker
{
    public class GridFilterStore
    {
        public CriteriaOperator Filter; 
    }
}
