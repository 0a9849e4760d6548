/*
 * Transhipment record that extends the rule-2 vehicle with place, customs office, carrier and
 * container flag. Its display strings are in a companion part, and IsEmpty decides whether
 * anything was entered.
 */
namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Перегрузка (графа 55 ТД по решению 2): место, таможня, новое транспортное средство,
    /// перевозчик; MainObject - декларация.
    /// </summary>
    public partial class TranshipmentDetailsType : TransportMeans_r2
    {
        public TranshipmentDetailsType()
        {
        }

        /// <summary>
        /// Passes the owning declaration to the base constructor, which stores it as MainObject.
        /// The parameterless constructor leaves MainObject unset.
        /// </summary>
        public TranshipmentDetailsType(BrokerSaveObject owner)
            : base(owner)
        {
        }

        /// <summary>Номер перевозчика в графе 50 (с 1).</summary>
        public string CarrierNum { get; set; }

        /// <summary>Перегрузка контейнера.</summary>
        public bool Container { get; set; }

        public string CustomsOfficeCode { get; set; }

        public string CustomsOfficeName { get; set; }

        public string PlaceName { get; set; }

        public string DescriptionText { get; set; }

        /// <summary>Страна перегрузки.</summary>
        public CodeInfo ReloadCountry { get; set; } = new CodeInfo();

        /// <summary>
        /// Empty only when the inherited vehicle fields are empty and every field here is unset. A
        /// set Container flag alone makes the record non-empty. ReloadCountry must not be null,
        /// because its Code is read directly.
        /// </summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && string.IsNullOrEmpty(CarrierNum) && !Container && string.IsNullOrEmpty(CustomsOfficeCode)
                && string.IsNullOrEmpty(CustomsOfficeName) && string.IsNullOrEmpty(PlaceName) && string.IsNullOrEmpty(DescriptionText)
                && string.IsNullOrEmpty(ReloadCountry.Code);
        }
    }
}
