using System;
using System.Linq;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        /// <summary>
        /// ID декларации, к которой относится документ.
        /// </summary>
        [Sector.Core.NeedSave]
        public Guid OwnerID { get; set; }

        /// <summary>
        /// Курсы валют документа.
        /// </summary>
        public CurrencyList CurrencyList { get; set; } = new CurrencyList();

        /// <summary>
        /// Декларация, из которой форма дополняется данными.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GTD DT { get; set; }

        /// <summary>
        /// ДТС-2 соответствует своей ДТ: товар ДТС на каждый товар ДТ (по номерам) и та же графа 45.
        /// Без ДТ сверять не с чем.
        /// </summary>
        public bool CheckActualDTS()
        {
            if (DT == null)
                return true;
            if (DTSout_CUGoodsCustomsCost.Count != DT.Goodys.Count)
                return false;
            foreach (GoodsCustomsCostType goods in DTSout_CUGoodsCustomsCost)
            {
                GTDGoody goody = DT.Goodys.FirstOrDefault(g => g.GoodyNum == goods.GTDGoodsNumber);
                if (goody == null || goody.g45 != goods.DT_G45)
                    return false;
            }
            return true;
        }
    }
}
