using System;
using Cloud.Dto.v1;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Заголовок декларации в облаке с признаком удаления и датой изменения последней версии.
    /// </summary>
    public class CloudDeclarationHeader : DeclarationHeader
    {
        public bool IsDeleted { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
