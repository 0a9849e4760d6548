using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        /// <summary>
        /// Печатная форма КДТ по шаблонам ДТ (DocumentPrint): заголовок и отмеченные к печати
        /// (изменённые) товары.
        /// </summary>
        public new PrintDocument Print()
        {
            return DocumentPrint.Declaration(this, "Корректировка декларации на товары", Goodys.OfType<KDTGoody>().Where(g => g.NeedPrint).Cast<GTDGoody>().ToList(), null);
        }
    }
}
