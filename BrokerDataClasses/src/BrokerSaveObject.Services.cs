namespace BrokerDataClasses
{
    public partial class BrokerSaveObject
    {
        /// <summary>
        /// Печатать все графы корректировки, а не только изменённые (флажок листа изменений).
        /// </summary>
        public static bool PrintAllGraph { get; set; }
    }
}
