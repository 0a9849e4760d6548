using System.Linq;

namespace BrokerDataClasses.Spr
{
    public partial class sprTnved
    {
        /// <summary>
        /// После загрузки записи связываются в дерево кодов (ParentRec/Next).
        /// </summary>
        public override void Load(string Table)
        {
            base.Load(Table);
            sprTnvedTree.Link(fOriginalList.OfType<sprTnvedTree>());
        }
    }
}
