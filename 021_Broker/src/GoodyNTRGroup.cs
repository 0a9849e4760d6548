using System.Collections.Generic;
using Broker.Transit;

namespace Broker.CommonControls
{
    /// <summary>
    /// Группа таблицы признаков: товары, у которых в одной категории те же меры (Cats_str) и те же отмеченные
    /// (Catstr_slc); CatList - меры этой категории, их отметки переносятся на все товары группы.
    /// </summary>
    public class GoodyNTRGroup
    {
        /// <summary>
        /// Чередующийся признак соседних строк.
        /// </summary>
        public bool _oddsign;

        public bool isworking;

        public GoodyNTRGroup(bool odd)
        {
            _oddsign = odd;
        }

        public List<GoodyNTR> Glist { get; } = new List<GoodyNTR>();

        public List<KZNTM> CatList { get; } = new List<KZNTM>();

        public string Cats_str { get; set; }

        public string Catstr_slc { get; set; }
    }
}
