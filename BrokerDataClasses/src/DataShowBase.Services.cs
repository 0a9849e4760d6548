using System;
using System.Threading.Tasks;

namespace BrokerDataClasses
{
    public partial class DataShowBase
    {
        /// <summary>
        /// Открывает документ из облака (version = null - последнюю версию); по умолчанию - как документ каталога.
        /// </summary>
        public virtual Task OpenFromCloud(Guid id, int? version)
        {
            OpenDoc(id);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Показывает версии документа в облаке; у списков без облака их нет.
        /// </summary>
        public virtual Task OpenCloudVersions(Guid id)
        {
            return Task.CompletedTask;
        }
    }
}
