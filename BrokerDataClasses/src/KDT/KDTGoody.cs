namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Товар КДТ; MainObject - КДТ.
    /// </summary>
    public partial class KDTGoody : GTDGoody
    {
        /// <summary>
        /// Товар КДТ: графа 47 - строки до и после корректировки.
        /// </summary>
        public KDTGoody()
        {
            g47 = new G47Kdt(this);
        }

        public KDTGoody(KDT kdt) : this()
        {
            MainObject = kdt;
        }

        /// <summary>
        /// Товар изменён корректировкой и выводится на печать.
        /// </summary>
        public bool NeedPrint { get; set; }
    }
}
