/*
 * Packs files or byte arrays into deflate-compressed attachments with MD5 checksums, then posts
 * them as JSON to an HTTP service together with mail and customs details. ShareClient keeps the
 * base address, workplace, GTD number, support flag and a growing attachment list from
 * construction onward, and Login stores the bearer token that later requests carry. Login and
 * SendPackage both go through PostMethod, which serializes the payload with the ShareExtension
 * helpers, sends it synchronously and throws on a non-success status. Calls made before a
 * successful Login carry no Authorization header.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Sender.Client {

    /// <summary>
    /// Вложение
    /// </summary>
    public class Attache {
        /// <summary>
        /// Имя файла
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Содержимое файла
        /// </summary>
        public byte[] Value { get; set; }
        /// <summary>
        /// MIME тип файла
        /// </summary>
        public string MediaType { get; set; }

        /// <summary>
        /// MD5 чек-сумма файла
        /// </summary>
        public byte[] Md5 { get; set; }
    }

    // Данные для оправки
    public class PackageData {
        public string EmailTo { get; set; }         //< Адрес электронной почты получателя
        public string NameTo { get; set; }         //< Имя получателя
        public string Subject { get; set; }         //< Тема письма
        public List<string> Comment { get; set; }   //< Примечание (можно использовать HTML форматирование, перевод строки <br/>)
        public string GtdNumber { get; set; }       //< Номер ГТД
        public string Workplace { get; set; }       //< Имя АРМа таможенного работника
        public bool ForSupport { get; set; }        //< Отправлять в поддержку
        public string ReplyTo { get; set; }         //< Электронный адрес для ответа 
        public string ReplyName { get; set; }       //< Имя отправителя для ответа
        public string DocumentId { get; set; }      //< Идентификатор документа ДПИ.
        public string DocumentRef { get; set; }     //< Регистрационный номер документа ДПИ.
        /// <summary>
        /// Holds the attachments as ShareClient built them, so each Value here is already
        /// compressed.
        /// </summary>
        public List<Attache> Attaches { get; set; } //< Список вложений
        /// <summary>
        /// Throws a plain Exception for the first empty field, checked in the order EmailTo,
        /// Subject, GtdNumber, Workplace; NameTo, Comment, reply fields and attachments are not
        /// checked.
        /// </summary>
        public void Validate() {
            if (string.IsNullOrEmpty(EmailTo)) {
                throw new Exception("Не заполнено поле EmailTo");
            }
            if (string.IsNullOrEmpty(Subject)) {
                throw new Exception("Не заполнено поле Subject");
            }
            if (string.IsNullOrEmpty(GtdNumber)) {
                throw new Exception("Не заполнено поле GtdNumber");
            }
            if (string.IsNullOrEmpty(Workplace)) {
                throw new Exception("Не заполнено поле Workplace");
            }
        }
    }
    public class ShareClient {
        private string _url;
        private List<Attache> _attaches;
        /// <summary>
        /// Empty until Login gets a non-empty response; PostMethod sends a bearer header only when
        /// this is non-empty.
        /// </summary>
        private string _accessToken;

        /// <summary>
        /// Создание класса Share
        /// </summary>
        /// <param name="url">Адрес сервиса</param>
        /// <param name="workplace">Имя АРМа</param>
        /// <param name="gtdNumber">Номер ГТД</param>
        /// <param name="forSupport">Для поддержки</param>
        public ShareClient(string url, string workplace, string gtdNumber, bool forSupport) {
            _url = url;
            _accessToken = "";
            _workplace = workplace;
            _gtdNumber = gtdNumber;
            _forSupport = forSupport;
            // Attachments accumulate in this list across all Add calls for the life of the client.
            _attaches = new List<Attache>();
        }

        /// <summary>
        /// Добавление файла вложения
        /// </summary>
        /// <param name="file">Информация о файле</param>
        /// <param name="mediatype">Тип файла</param>
        public void AddAttacheFile(FileInfo file, string mediatype = "application/octet-stream") {
            // Reads the whole file into memory in one buffer sized by the stream length, then
            // stores it under the file's own name.
            using (var file1 = new FileStream(@file.FullName, FileMode.Open, FileAccess.Read)) {
                var content = new byte[file1.Length];
                file1.Read(content, 0, (int)file1.Length);
                AddAttache(file.Name, content, mediatype);
            }
        }

        /// <summary>
        /// Добавление файла вложения
        /// </summary>
        /// <param name="file">Информация о файле</param>
        /// <param name="filename">Имя файла вложения</param>
        /// <param name="mediatype">Тип файла</param>
        public void AddAttacheFileWithName(FileInfo file, string filename, string mediatype = "application/octet-stream") {
            // Same as AddAttacheFile, except that the attachment takes the given filename instead
            // of the name on disk.
            using (var file1 = new FileStream(@file.FullName, FileMode.Open, FileAccess.Read)) {
                var content = new byte[file1.Length];
                file1.Read(content, 0, (int)file1.Length);
                AddAttache(filename, content, mediatype);
            }
        }

        /// <summary>
        /// Добавление вложения в пакет
        /// </summary>
        /// <param name="name">Имя вложения</param>
        /// <param name="value">Содержимое вложения</param>
        /// <param name="mediaType">Тип данных</param>
        public void AddAttache(string name, byte[] value, string mediaType = "application/octet-stream") {
            // Value stores the deflate-compressed bytes, and Md5 is computed over those compressed
            // bytes, so the hash matches what is transmitted rather than the original content.
            var data = ShareExtension.Pack(value);
            _attaches.Add(new Attache {
                Name = name,
                Value = data,
                MediaType = mediaType,
                Md5 = data.GetHash()
            });
        }
        /// <summary>
        /// Вход в систему
        /// </summary>
        public bool Login(string username, string password) {
            var credentials = new UserCredentials { UserName = username, Password = password };
            // The credentials go out as JSON and the entire response body is kept as the token; an
            // error status throws from PostMethod instead of returning false, so false means only
            // a success response with an empty body.
            _accessToken = PostMethod("api/login", credentials);
            return !string.IsNullOrEmpty(_accessToken);
        }

        /// <summary>
        /// Выполнить отправку пакета
        /// </summary>
        public bool SendPackage(string emailTo, string nameTo, string subject, List<string> comment, string documentId, string documentRef, string reply_to = "", string reply_name = "") {
            // Copies the constructor values and passes the shared attachment list itself; the list
            // is not cleared here, so attachments added before an earlier send go out again on a
            // later one.
            var result = PostMethod("api/post", new PackageData {
                EmailTo = emailTo,
                NameTo = nameTo,
                Subject = subject,
                Comment = comment,
                GtdNumber = _gtdNumber,
                Workplace = _workplace,
                ForSupport = _forSupport,
                Attaches = _attaches,   
                ReplyTo = reply_to,
                ReplyName = reply_name,
                DocumentId = documentId,
                DocumentRef = documentRef
            });
            // Success requires the body to be exactly OK; any other success body yields false,
            // while error statuses throw.
            return result == "OK";
        }


        private string _workplace;
        private string _gtdNumber;
        private bool _forSupport;


        /// <summary>
        /// Builds a new HttpClient for each call with a two-minute timeout. The address is _url
        /// followed directly by method, so _url needs a trailing slash for api/login to land under
        /// it.
        /// </summary>
        private string PostMethod(string method, object data) {
            using (var client = new HttpClient {Timeout = new TimeSpan(0, 2, 0)}) {
                if (!string.IsNullOrEmpty(_accessToken)) {
                    client.DefaultRequestHeaders.Add("Authorization", @"Bearer " + _accessToken);
                }
                using (var request = new HttpRequestMessage(HttpMethod.Post, _url + method)) {
                    using (var content = new StreamContent(data.CreateStream())) {
                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                        request.Content = content;
                        // Blocks on the task results; ResponseHeadersRead returns once headers
                        // arrive, and the body is then read as text whatever the status.
                        var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result;
                        var result = response.Content.ReadAsStringAsync().Result;
                        if (response.IsSuccessStatusCode) {
                            return result;
                        }
                        else {
                            // The server's response body becomes the exception message.
                            throw new Exception(result);
                        }
                    }
                }
            }
        }

    }

    public static class ShareExtension {
        /// <summary>
        /// Produces raw deflate data with no zlib or gzip header. The DeflateStream is opened with
        /// leaveOpen true and disposed before ToArray, because disposing writes the final
        /// compressed block while keeping outStream readable.
        /// </summary>
        internal static byte[] Pack(this byte[] data) {
            if (data == null) {
                return null;
            }
            using (var outStream = new MemoryStream()) {
                using (var inStream = new MemoryStream(data))
                using (var huffer = new DeflateStream(outStream, CompressionMode.Compress, true)) {
                    inStream.CopyTo(huffer);
                }
                return outStream.ToArray();
            }
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest of the given bytes.
        /// </summary>
        public static byte[] GetHash(this byte[] data) {
            using (var md5 = new MD5CryptoServiceProvider()) {
                return md5.ComputeHash(data);
            }
        }
        /// <summary>
        /// Сериализует объект в потоке в формат JSON используя кодировку UTF-8 и без пробелов и перевода строки.
        /// </summary>
        public static void SerializeJson(this Stream stream, object package) {
            // UTF8Encoding with its default constructor writes no byte order mark. The writer is
            // flushed but not disposed, since disposing it would also close the caller's stream.
            var writer = new JsonTextWriter(new StreamWriter(stream, new UTF8Encoding())) {
                Formatting = Formatting.None
            };
            var serializer = new Newtonsoft.Json.JsonSerializer();
            serializer.Serialize(writer, package);
            writer.Flush();
        }
        /// <summary>
        /// Создание потока json для объекта
        /// </summary>
        public static Stream CreateStream(this object package) {
            if (package == null) {
                return null;
            }
            var result = new MemoryStream();
            SerializeJson(result, package);
            // Rewinds to the start so the reader of the returned stream sees the whole JSON from
            // its first byte.
            result.Seek(0, SeekOrigin.Begin); 
            return result;
        }
    }

    /// <summary>
    /// Posted by Login as a JSON object with UserName and Password properties.
    /// </summary>
    public class UserCredentials {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
