using System.ComponentModel;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 52 ТД по решению 2: предоставлено ли обеспечение, причина непредоставления и документы.
    /// </summary>
    public partial class G52_r2 : SaveObject
    {
        public bool GuaranteePresent { get; set; }

        /// <summary>Код случая непредоставления обеспечения.</summary>
        public string NoGuaranteeCauseCode { get; set; }

        public BindingList<TransitGuaranteeDoc> Documents { get; set; } = new BindingList<TransitGuaranteeDoc>();

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(NoGuaranteeCauseCode) && Documents.All(d => d.IsEmpty());
        }

        /// <summary>
        /// Удаляет пустые документы.
        /// </summary>
        public void ClearEmpty()
        {
            foreach (TransitGuaranteeDoc doc in Documents.Where(d => d.IsEmpty()).ToList())
            {
                Documents.Remove(doc);
            }
        }
    }
}
