namespace BrokerDataClasses
{
    /// <summary>
    /// Строка списка транзитных деклараций: решение и особенность перемещения.
    /// </summary>
    public partial class DocData
    {
        public TransitResolution TransitResolution { get; set; }

        public string TransitMovementFeature { get; set; }

        /// <summary>Столбец [KeyNum] списка.</summary>
        public string KeyNum { get; set; }

        /// <summary>Столбец [DopInfo] списка.</summary>
        public string DopInfo { get; set; }

        /// <summary>Решение для колонки списка документов.</summary>
        public string TransitResolutionStr
        {
            get { return TransitResolution == TransitResolution.Resolution2 ? "Решение 2" : TransitResolution == TransitResolution.Resolution1 ? "Решение 1" : ""; }
        }
    }
}
