using System.IO;

namespace Broker.Services
{
    /// <summary>
    /// Класс хранения файла оригинала документа
    /// </summary>
    public class PdfAndPreview
    {

        /// <summary>
        /// Поток файла PDF
        /// </summary>
        public Stream PdfStream { get; set; }

        /// <summary>
        /// Поток файла изображения
        /// </summary>
        public Stream PreviewStream { get; set; }
    }
}
