namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Товар КДТ; MainObject - КДТ.
    /// </summary>
    public class KDTGoody : GTDGoody
    {
        public KDTGoody()
        {
        }

        public KDTGoody(KDT kdt) : base(kdt)
        {
        }

        /// <summary>
        /// Товар изменён корректировкой и выводится на печать.
        /// </summary>
        public bool NeedPrint { get; set; }
    }
}
