using Core;

namespace BrokerDataClasses.ElDoc
{
    public partial class ElDocSave
    {
        /// <summary>
        /// Индикатор, на котором CreateDocument показывает ход построения копии (null - не показывать).
        /// </summary>
        public IProgress Progress { get; set; }
    }
}
