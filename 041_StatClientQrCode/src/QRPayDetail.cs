using System.Collections.Generic;

namespace Stat.Client.QrCode
{
    /// <summary>
    /// Holds the fields written into the QR text by QrDataFormatter.GetCommaText, in the order Ver,
    /// Cnt, NumID, G14IIN, G9IIN, then GB and G47Sum.
    /// </summary>
    public class QRPayDetail
    {
        /// <summary>
        /// Both lists start empty so the formatter can enumerate GB without a null check; replacing
        /// GB with null through the setter makes formatting throw.
        /// </summary>
        public QRPayDetail()
        {
            GB = new List<QRPayment>();
            G47Sum = new List<QRPaySubItem>();
        }
        // Pole je nepovinné.
        /// <summary>
        /// Verze datového prvku.
        /// </summary>
        public int Ver { get; set; }
        // Pole je nepovinné.
        /// <summary>
        /// Číslo datového prvku – G1.
        /// </summary>
        public int Cnt { get; set; }
        // Pole je povinné. 
        // Hodnota NumID se nesmí opakovat v různých datových prvcích.

        /// <summary>
        /// Identifikátor datového prvku.
        /// </summary>
        public string NumID { get; set; }
        // Pole je povinné pro povinné datové prvky.
        //Pole je nepovinné pro nepovinné datové prvky.
        // Pole je povinné pokud jsou uvedeny částky v polích G8 nebo G47Sum.
        /// <summary>
        /// IIN subjektu vystavujícího datový prvek.
        /// </summary>
        public string G14IIN { get; set; }
        // Pole je povinné. 
        // Pole je povinné pokud jsou uvedeny částky v polích G { n}, G8 a G47Sum .
        /// <summary>
        /// IIN poskytovatele platebních služeb.
        /// </summary>
        public string G9IIN { get; set; }
        // Pole je dvojího typu.
        // Pole je povinné (bude obsahovat alespoň jednu hodnotu) pro platební transakci, v případě 
        // klasifikované platby.
        // Pole je nepovinné (může tedy zůstat i bez hodnot) pro platební transakci, v případě 
        // neklasifikované platby.
        public List<QRPayment> GB { get; set; }
        // Pole je nepovinné.
        public List<QRPaySubItem> G47Sum { get; set; }
    }
}
