namespace Stat.Client.QrCode
{
    /// <summary>
    /// One entry of GB; its three fields are written in the order ModeCode, Ammount, WayCode, each
    /// followed by a semicolon.
    /// </summary>
    public class QRPayment
    {
        // Pole je nepovinné pro neklasifikovanou částku v nominálním provedení.
        // Pole je povinné pro ostatní situace.
        /// <summary>
        /// Režim toku plateb.
        /// </summary>
        public string ModeCode { get; set; }
        // Pole je povinné.
        /// <summary>
        /// Hodnota platby.
        /// </summary>
        public decimal Ammount { get; set; }

        // Pole je povinné.
        /// <summary>
        /// Message G{n} Way Payment Code Z6N1On
        /// </summary>
        public string WayCode { get; set; }
    }
}
