/*
 * Turns a string into a QR code image with QRCoder, either returning the bitmap or saving it as
 * PNG, and flattens a QRPayDetail into semicolon-terminated text: header fields, a "P$" payment
 * block, then an optional "PD$" summary block. The two classes share no state.
 */
using System.Text;
using System.Drawing.Imaging;
using System.Drawing;

namespace Stat.Client.QrCode
{
    public class QrCodeFabric
    {
        public QrCodeFabric()
        {

        }

        public Bitmap CreateImageFromStr(string data)
        {
            QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
            // ECCLevel.L is the lowest error correction, and false leaves the text encoding choice
            // to QRCoder instead of forcing UTF-8.
            QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(data, QRCoder.QRCodeGenerator.ECCLevel.L, false);
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
            // Each module is drawn as 10×10 pixels, and the caller owns the returned bitmap.
            return qrCode.GetGraphic(10);
        }

        public void CreateImageToFileFromStr(string data, string filename)
        {
            QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
            QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(data, QRCoder.QRCodeGenerator.ECCLevel.L, false);
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
            System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(10);
            // Always written as PNG, whatever extension the filename has.
            qrCodeImage.Save(filename, ImageFormat.Png);
        }
    }

    public static class QrDataFormatter
    {
        public static string GetCommaText(QRPayDetail dtData)
        {
            StringBuilder st = new StringBuilder();

            st.AppendFormat("{0};", dtData.Ver);
            st.AppendFormat("{0};", dtData.Cnt);
            st.AppendFormat("{0};", dtData.NumID);
            st.AppendFormat("{0};", dtData.G14IIN);
            st.AppendFormat("{0};", dtData.G9IIN);
            // Always written, even when GB is empty. Ver 1, Cnt 2, NumID A, IINs X and Y with one
            // payment (M, 5, W) gives "1;2;A;X;Y;P$;M;5;W;". Amounts use the current culture's
            // decimal separator.
            st.AppendFormat("{0};", "P$");
            foreach (var payment in dtData.GB)
            {
                st.AppendFormat("{0};", payment.ModeCode);
                st.AppendFormat("{0};", payment.Ammount);
                st.AppendFormat("{0};", payment.WayCode);
            }

            // Without summary items the text ends after the payment triples, with no "PD$" marker.
            if (dtData.G47Sum != null && dtData.G47Sum.Count > 0)
            {
                st.AppendFormat("{0};", "PD$");
                foreach (var item in dtData.G47Sum)
                {
                    st.AppendFormat("{0};", item.ModeCode);
                    st.AppendFormat("{0};", item.Ammount);
                    st.AppendFormat("{0};", item.PaymentCode);
                }
            }
            return st.ToString();
        }
    }
}
