using System.Collections.Generic;

namespace BrokerDataClasses.Spr
{
    public abstract partial class sprTnvedTree
    {
        /// <summary>
        /// Дополнительные коды к коду ТН ВЭД (дерево: группы с '-' в коде и коды в них); null - кодов нет.
        /// </summary>
        public List<DopCodeRec> DopCodesTree { get; set; }
    }
}
