using System;
using System.Linq;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Детализация: копия товара goody (новый ID, без значений до корректировки) помещается в конец товаров КТС
        /// и отмечается исправленной. Возвращает true, когда товар добавлен.
        /// </summary>
        public bool DetaleKtsGoody(KTSGoody2 goody)
        {
            if (goody == null)
                return false;
            KTSGoody2 copy = new KTSGoody2(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.ID = Guid.NewGuid();
            copy.IsTotalGoody = false;
            copy.IsListGoodys = false;
            copy.TotalGoodyID = Guid.Empty;
            copy.PreviousInvoicedCost = 0;
            copy.PreviousCustomsCost = 0;
            copy.PreviousNetWeightQuantity = 0;
            copy.IsCorrected = true;
            copy.GoodyNum = Goodys.Count + 1;
            Goodys.Add(copy);
            return true;
        }

        /// <summary>
        /// Графа 43 товара с индексом index (с 0) переносится во все остальные товары и списочные товары.
        /// </summary>
        public void CopyG43(int index)
        {
            if (index < 0 || index >= Goodys.Count)
                return;
            G43 source = Goodys[index].G43;
            foreach (KTSGoody2 goody in Goodys.Concat(ListGoodys).Where(g => g != Goodys[index]))
            {
                goody.G43.CodePlase = source.CodePlase;
                goody.G43.CodeR = source.CodeR;
                goody.G43.ReCalcStringValue();
            }
        }

        /// <summary>
        /// Графа 43 очищается у всех товаров и списочных товаров.
        /// </summary>
        public void ClearG43()
        {
            foreach (KTSGoody2 goody in Goodys.Concat(ListGoodys))
            {
                goody.G43.CodePlase = null;
                goody.G43.CodeR = null;
                goody.G43.ReCalcStringValue();
            }
        }
    }
}
