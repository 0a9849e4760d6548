namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTSGoody
    {
        /// <summary>
        /// Товар изменён корректировкой и выводится на печать.
        /// </summary>
        public bool NeedPrint { get; set; }
    }
}
