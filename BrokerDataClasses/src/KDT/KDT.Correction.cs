using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        /// <summary>
        /// Чей документ корректирует КДТ; КДТ этой программы корректирует её декларацию.
        /// </summary>
        [Sector.Core.NeedSave]
        public KDTOwner OwnerType { get; set; } = KDTOwner.Broker;

        /// <summary>
        /// Детализация: копия товара goody (новый ID, без строк графы 47 до корректировки) помещается в конец
        /// товаров КДТ и отмечается изменённой; строки графы 47 копии пересчитываются.
        /// </summary>
        public void DetailGoody(KDTGoody goody)
        {
            AddDetail(goody).CalcG47Lines(true);
        }

        /// <summary>
        /// Детализация, как DetailGoody; графа 47 копии пересчитывается новым механизмом.
        /// </summary>
        public async Task DetailGoodyNewAsync(KDTGoody goody)
        {
            await AddDetail(goody).RecalcG47NewAsync(false);
        }

        private KDTGoody AddDetail(KDTGoody goody)
        {
            KDTGoody copy = new KDTGoody(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.ID = Guid.NewGuid();
            copy.IsTotalGoody = false;
            copy.IsListGoodys = false;
            copy.TotalGoodyID = Guid.Empty;
            if (copy.g47 is G47Kdt g47)
                g47.PreviousList.Clear();
            copy.NeedPrint = true;
            Goodys.Add(copy);
            return copy;
        }

        /// <summary>
        /// Графа 47 корректировки g47 получает строки графы 47 source (товара декларации) копиями: строками до
        /// корректировки и строками после неё, пока их не пересчитают.
        /// </summary>
        internal static T CorrectionG47<T>(T g47, G47 source) where T : G47Kdt
        {
            g47.IsCombineDutyAdvalor = source.IsCombineDutyAdvalor;
            foreach (G47Item item in source.List)
            {
                G47Item previous = (G47Item)item.ShallowCopy();
                previous.MainObject = g47;
                g47.PreviousList.Add(previous);
                G47Item line = (G47Item)item.ShallowCopy();
                line.MainObject = g47;
                g47.List.Add(line);
            }
            return g47;
        }

        /// <summary>
        /// Пересчёт графы 47 всех товаров и списочных товаров КДТ и затем графы B.
        /// </summary>
        public void ReCalcG47KDT()
        {
            ReCalcG47();
            DoCalcGB(false, false);
        }

        /// <summary>
        /// Пересчёт графы 47 всех товаров и списочных товаров КДТ новым механизмом и затем графы B.
        /// </summary>
        public async Task ReCalcG47KDTNewAsync()
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys).ToList())
                await goody.RecalcG47NewAsync(false);
            DoCalcGB(false, false);
        }
    }
}
