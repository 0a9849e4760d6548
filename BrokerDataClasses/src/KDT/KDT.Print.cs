using System.Collections.Generic;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        /// <summary>
        /// Печатная форма КДТ по шаблонам ДТ (DocumentPrint): заголовок и товары к печати.
        /// </summary>
        public new PrintDocument Print()
        {
            return DocumentPrint.Declaration(this, "Корректировка декларации на товары", GetPrintGoodys().Cast<GTDGoody>().ToList(), null);
        }

        /// <summary>
        /// Товары к печати: отмеченные изменёнными (NeedPrint).
        /// </summary>
        public List<KDTGoody> GetPrintGoodys()
        {
            return Goodys.OfType<KDTGoody>().Where(g => g.NeedPrint).ToList();
        }
    }
}
