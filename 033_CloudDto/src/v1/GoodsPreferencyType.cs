namespace Cloud.Dto.v1
{
    /// <summary>
    /// Preferences per payment kind. Each member is null when no preference is given.
    /// </summary>
    public class GoodsPreferencyType
    {
        /// <summary>
        /// Preference for the customs fee.
        /// </summary>
        public GoodsPreferencyItemType CustomsTax { get; set; }

        /// <summary>
        /// Preference for the customs duty.
        /// </summary>
        public GoodsPreferencyItemType CustomsDuty { get; set; }

        /// <summary>
        /// Preference for excise.
        /// </summary>
        public GoodsPreferencyItemType Excise { get; set; }

        /// <summary>
        /// Только Иран 
        /// </summary>
        public GoodsPreferencyItemType Rate { get; set; }
    }

    /// <summary>
    /// One preference: a mode code plus a ratio.
    /// </summary>
    public class GoodsPreferencyItemType
    {
        /// <summary>
        /// Код режима
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// A double, unlike the decimal money fields, so exact decimal ratios may round.
        /// </summary>
        public double Ratio { get; set; }

        /// <summary>
        /// 2.2.1.3.17 Код платежа (определяется справочниками/классификаторами ЕАЭС) 
        /// </summary>
        public string PaymentSpecificCode { get; set; }
    }
}
