namespace Stat.Client.QrCode
{
    /// <summary>
    /// One entry of G47Sum, written after the "PD$" marker as ModeCode, Ammount, PaymentCode.
    /// </summary>
    public class QRPaySubItem
    {
        // Pole je nepovinné pro neklasifikovanou částku v nominálním provedení.
        // Pole je povinné pro ostatní situace.
        /// <summary>
        /// Režim toku plateb.
        /// </summary>
        public string ModeCode { get; set; }
        // Pole je povinné.
        /// <summary>
        /// Celková hodnota platby daného typu.
        /// </summary>
        public decimal Ammount { get; set; }
        // Pole je povinné.
        /// <summary>
        /// Message G47Sul {1...9} Payment Code N4
        /// </summary>
        public string PaymentCode { get; set; }
    }
}
