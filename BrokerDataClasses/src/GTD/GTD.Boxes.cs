namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Графа 28: финансовые и банковские сведения.
        /// </summary>
        public G28 g28 { get; set; } = new G28();

        /// <summary>
        /// Графа 39: квота.
        /// </summary>
        public G39 g39 { get; set; } = new G39();

        /// <summary>
        /// Графа 53: таможенные органы и страны назначения.
        /// </summary>
        public G53 g53 { get; set; } = new G53();

        /// <summary>
        /// Графа 55: перегрузки.
        /// </summary>
        public G55 g55 { get; set; } = new G55();
    }
}
