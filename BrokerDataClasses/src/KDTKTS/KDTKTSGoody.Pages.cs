namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTSGoody
    {
        /// <summary>
        /// Товар изменён корректировкой и выводится на печать.
        /// </summary>
        public bool NeedPrint { get; set; }

        /// <summary>
        /// Графа 45а: виды корректировки, восемь полей через "/".
        /// </summary>
        public string G45a { get; set; }
    }
}
