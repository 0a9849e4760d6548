using System;
using System.Threading.Tasks;

namespace BrokerDataClasses
{
    public partial class DataShowBase
    {
        /// <summary>
        /// Creates a copy of the document id: here through CreateCopy; a source that syncs with the cloud waits for it.
        /// </summary>
        public virtual Task CreateCopyAsync(Guid id)
        {
            CreateCopy(id);
            return Task.CompletedTask;
        }
    }
}
