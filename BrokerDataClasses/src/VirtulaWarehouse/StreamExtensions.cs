using System.IO;
using System.Text;

namespace BrokerDataClasses
{
    /// <summary>
    /// Чтение потока как текста.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Остаток потока с текущей позиции как текст UTF-8.
        /// </summary>
        public static string ReadToString(this Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
