using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GoodsPacking
    {
        /// <summary>
        /// Добавляет к сведениям о поддонах копии записей другого товара (пустые записи пропускаются).
        /// </summary>
        public void PalleteInformationListAddRange(IEnumerable<PackingInformation> source)
        {
            foreach (PackingInformation item in source.Where(p => !p.IsEmpty).ToList())
            {
                PalleteInformationList.Add(new PackingInformation(MainObject)
                {
                    Code = item.Code,
                    Description = item.Description,
                    Quantity = item.Quantity
                });
            }
        }
    }
}
