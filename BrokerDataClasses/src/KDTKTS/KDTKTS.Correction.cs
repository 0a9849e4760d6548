using System;
using System.Linq;
using System.Threading.Tasks;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        private string fChangeCode = "0/0/0/0/0/0/0/0";

        /// <summary>
        /// Чей документ корректирует КДТ/КТС; документ этой программы корректирует её декларацию.
        /// </summary>
        [Sector.Core.NeedSave]
        public KDTOwner OwnerType { get; set; } = KDTOwner.Broker;

        /// <summary>
        /// Код причины корректировки: восемь кодов через "/" (номера выбранных строк окна видов корректировки).
        /// </summary>
        public string ChangeCode
        {
            get { return fChangeCode; }
            set
            {
                fChangeCode = value;
                DoPropertyChanged(nameof(ChangeCode));
            }
        }

        /// <summary>
        /// Отметки изменённых граф заголовка: элемент i - графа i + 1 (отметку графы 30 снимает перенос
        /// графы 30 в новый формат).
        /// </summary>
        public ChangeListItem[] ChangeListArray { get; set; } = Enumerable.Range(1, 54).Select(n => new ChangeListItem { Box = n }).ToArray();

        /// <summary>
        /// КДТ/КТС по декларации: товары и списочные товары ДТ переносятся товарами КДТ/КТС (копиями); стоимости,
        /// вес нетто и строки графы 47 ДТ становятся значениями до корректировки.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            GTD dt = source as GTD;
            if (dt == null)
                return;
            Goodys.Clear();
            foreach (GTDGoody goody in dt.Goodys)
                Goodys.Add(CopyGoody(goody));
            ListGoodys.Clear();
            foreach (GTDGoody goody in dt.ListGoodys)
                ListGoodys.Add(CopyGoody(goody));
        }

        private KDTKTSGoody CopyGoody(GTDGoody goody)
        {
            KDTKTSGoody copy = new KDTKTSGoody(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.G45Prev = goody.g45;
            copy.g42_prev = goody.g42.Count;
            copy.g38_prev = goody.g38;
            copy.g47 = KDT.KDT.CorrectionG47(new G47KDTKTS(copy), goody.g47);
            return copy;
        }

        /// <summary>
        /// Итоговый товар и его списочные товары отмечаются изменёнными (список меняется).
        /// </summary>
        public void DoChangeTotalGoody(Guid totalGoodyID)
        {
            MarkChangedGoodPart_forGoody(s => s.ID == totalGoodyID);
            MarkChangedGoodPart_forListGoody(s => s.TotalGoodyID == totalGoodyID);
        }

        /// <summary>
        /// Детализация: копия товара goody (новый ID, без строк графы 47 до корректировки) помещается в конец
        /// товаров и отмечается изменённой; строки графы 47 копии пересчитываются.
        /// </summary>
        public void DetailGoody(KDTKTSGoody goody)
        {
            AddDetail(goody).CalcG47Lines(true);
        }

        /// <summary>
        /// Детализация, как DetailGoody; графа 47 копии пересчитывается новым механизмом.
        /// </summary>
        public async Task DetailGoodyNewAsync(KDTKTSGoody goody)
        {
            await AddDetail(goody).RecalcG47NewAsync(false);
        }

        private KDTKTSGoody AddDetail(KDTKTSGoody goody)
        {
            KDTKTSGoody copy = new KDTKTSGoody(this);
            copy.Assign(goody);
            copy.MainObject = this;
            copy.ID = Guid.NewGuid();
            copy.IsTotalGoody = false;
            copy.IsListGoodys = false;
            copy.TotalGoodyID = Guid.Empty;
            copy.G45Prev = 0;
            copy.g42_prev = 0;
            copy.g38_prev = 0;
            if (copy.g47 is G47Kdt g47)
                g47.PreviousList.Clear();
            copy.NeedPrint = true;
            Goodys.Add(copy);
            return copy;
        }

        /// <summary>
        /// Пересчёт графы 47 всех товаров и списочных товаров и затем графы B.
        /// </summary>
        public void ReCalcG47KDT()
        {
            ReCalcG47();
            DoCalcGB(false, false);
        }

        /// <summary>
        /// Пересчёт графы 47 всех товаров и списочных товаров новым механизмом и затем графы B.
        /// </summary>
        public async Task ReCalcG47KDTNewAsync()
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys).ToList())
                await goody.RecalcG47NewAsync(false);
            DoCalcGB(false, false);
        }
    }
}
