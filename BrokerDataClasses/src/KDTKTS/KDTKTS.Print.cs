using System;
using System.Collections.Generic;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        /// <summary>
        /// Печатная форма КДТ/КТС по шаблонам ДТ (DocumentPrint): заголовок и товары к печати.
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
            return DocumentPrint.Declaration(this, "Корректировка декларации на товары", GetPrintGoodys().Cast<GTDGoody>().ToList(), progress);
        }

        /// <summary>
        /// Товары к печати: отмеченные изменёнными (NeedPrint).
        /// </summary>
        public List<KDTKTSGoody> GetPrintGoodys()
        {
            return Goodys.OfType<KDTKTSGoody>().Where(g => g.NeedPrint).ToList();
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
