using System;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        /// <summary>
        /// Печатная форма КДТ/КТС по шаблонам ДТ (DocumentPrint): заголовок и отмеченные к печати
        /// (изменённые) товары.
        /// </summary>
        public new PrintDocument Print()
        {
            return PrintWithProgress(null);
        }

        /// <summary>
        /// Печатная форма; progress получает процент сформированных листов (0–100).
        /// </summary>
        public new PrintDocument PrintWithProgress(IProgress<double> progress)
        {
            return DocumentPrint.Declaration(this, "Корректировка декларации на товары", Goodys.Where(g => g.NeedPrint).Cast<GTDGoody>().ToList(), progress);
        }

        /// <summary>
        /// Строки графы B по платежам графы 47 товаров (DoCalcGB); строки результата следуют за ними.
        /// </summary>
        public void CalcResultListGb()
        {
            DoCalcGB();
        }
    }
}
