using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// The goods items whose box 44 holds no document with the code.
        /// </summary>
        public List<GTDGoody> GetGoodysWithoutDocCode(string documentCode)
        {
            return Goodys.Where(g => !g.g44.List.Any(d => d.DocumentCode == documentCode)).ToList();
        }
    }
}
