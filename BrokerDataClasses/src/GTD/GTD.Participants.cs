namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Графа 2 берётся из графы 14 (формат ДТ 5.12.0); ручное редактирование графы закрыто.
        /// </summary>
        public bool G2from14 { get; set; }

        /// <summary>
        /// Графа 8 берётся из графы 14 (формат ДТ 5.12.0).
        /// </summary>
        public bool G8from14 { get; set; }

        /// <summary>
        /// Графа 9 берётся из графы 14 (формат ДТ 5.12.0).
        /// </summary>
        public bool G9from14 { get; set; }
    }
}
