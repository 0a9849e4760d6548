using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses.R2.ElAuxiliaryModels;

namespace BrokerDataClasses
{
    public partial class G40
    {
        /// <summary>
        /// Строки графы 31.11: строки графы 40 с описанием товара и отметкой "Рассчитывать платеж в
        /// графе 47"; номер строки - её место в графе 40, пропущенные строки номер сохраняют.
        /// </summary>
        public List<El_G31_11> El_G31_11_List
        {
            get
            {
                return List.Select((doc, i) => new El_G31_11(i + 1, doc))
                    .Where(s => s.DocG40.IsCalculatable && !string.IsNullOrWhiteSpace(s.DocG40.GoodDecscription))
                    .ToList();
            }
        }
    }
}
