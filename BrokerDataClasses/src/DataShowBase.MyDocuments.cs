using BrokerDataClasses.DocSync;

namespace BrokerDataClasses
{
    public partial class DataShowBase
    {
        /// <summary>
        /// Связь списка «Мои документы» с облаком при последнем обновлении (NoInternet - состояния строк только по локальной базе).
        /// </summary>
        public MyDocumentsState MyDocState { get; set; }
    }
}
