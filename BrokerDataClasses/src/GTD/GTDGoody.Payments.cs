namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Выбранная ставка акциза (строка графы 47 вида td5100).
        /// </summary>
        public RateInfo SelectedExcise { get; set; }

        /// <summary>
        /// Выбранная вторая ставка акциза (строка графы 47 вида td5500).
        /// </summary>
        public RateInfo SelectedExcise2 { get; set; }

        /// <summary>
        /// Выбранная ставка антидемпинговой (компенсационной) пошлины.
        /// </summary>
        public RateInfo SelectedAntideping { get; set; }

        /// <summary>
        /// Выбранная ставка специальной пошлины.
        /// </summary>
        public RateInfo SelectedSpecial { get; set; }

        /// <summary>
        /// Выбранная ставка защитной пошлины.
        /// </summary>
        public RateInfo SelectedSafeDuty { get; set; }
    }
}
