/*
 * Checks that a payment detail becomes semicolon-separated QR text with P$ and PD$ sections, and
 * that this text renders to a PNG file.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Stat.Client.QrCode;

namespace Tests
{
    [TestClass]
    public class StatClientQrCodeTests
    {
        [TestMethod]
        public void PaymentGivesQrTextAndPng()
        {
            var detail = new QRPayDetail { Ver = 1, Cnt = 1, NumID = "S1234A000001", G14IIN = "123456789012", G9IIN = "210987654321" };
            detail.GB.Add(new QRPayment { ModeCode = "ИУ", Ammount = 1500.50m, WayCode = "БН" });
            detail.G47Sum.Add(new QRPaySubItem { ModeCode = "ИУ", Ammount = 1500.50m, PaymentCode = "1010" });
            var culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture makes 1500.50m print with a dot; the previous culture is
            // restored in the finally block.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                string text = QrDataFormatter.GetCommaText(detail);
                Assert.AreEqual("1;1;S1234A000001;123456789012;210987654321;P$;ИУ;1500.50;БН;PD$;ИУ;1500.50;1010;", text);
                detail.G47Sum.Clear();
                // With no G47Sum items the PD$ section is left out, and the text ends after the
                // payments.
                Assert.IsTrue(QrDataFormatter.GetCommaText(detail).EndsWith("P$;ИУ;1500.50;БН;"));

                string png = Path.GetTempFileName();
                new QrCodeFabric().CreateImageToFileFromStr(text, png);
                byte[] head = new byte[8];
                using (var f = File.OpenRead(png))
                    f.Read(head, 0, 8);
                // These are the eight PNG signature bytes, so the file is checked as a PNG without
                // decoding it.
                CollectionAssert.AreEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, head);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
