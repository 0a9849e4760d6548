/*
 * Tests ShareClient against Serve, an in-process HttpListener that hands each POST's path,
 * Authorization header and body to a handler and returns its text. The main test logs in, attaches
 * a file, sends a package and then checks the recorded requests. It covers the login body, the
 * Bearer token on the later post, the package fields, and the attachment, which must be
 * raw-deflated with an MD5 of the compressed bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;
using Sender.Client;

namespace Tests
{
    [TestClass]
    public class SenderTests
    {
        [TestMethod]
        public void ShareClientLogsInAndSendsPackage()
        {
            var received = new Dictionary<string, string>();
            string url = Serve(2, (path, auth, body) =>
            {
                // Each request is recorded by its path; its Authorization header goes under the
                // path plus " auth".
                received[path] = body;
                received[path + " auth"] = auth;
                // The login answer's text becomes the token, which the next request must send as
                // Bearer tok-1.
                return path == "/api/login" ? "tok-1" : "OK";
            });

            // The second and third arguments come back as Workplace and GtdNumber in the package.
            var client = new ShareClient(url, "07", "S0712345", false);
            Assert.IsTrue(client.Login("user", "pass"));
            byte[] xml = Encoding.UTF8.GetBytes("<dt>декларация</dt>");
            client.AddAttache("dt.xml", xml);
            Assert.IsTrue(client.SendPackage("a@b.example", "A", "ДТ", new List<string> { "hi" }, "doc-1", "ref"));

            var login = JObject.Parse(received["/api/login"]);
            Assert.AreEqual("user", (string)login["UserName"]);
            Assert.AreEqual("pass", (string)login["Password"]);
            // The login request carries no Authorization header, so the recorded value is null.
            Assert.IsNull(received["/api/login auth"]);
            Assert.AreEqual("Bearer tok-1", received["/api/post auth"]);

            var package = JObject.Parse(received["/api/post"]);
            Assert.AreEqual("a@b.example", (string)package["EmailTo"]);
            Assert.AreEqual("S0712345", (string)package["GtdNumber"]);
            Assert.AreEqual("07", (string)package["Workplace"]);
            Assert.AreEqual("doc-1", (string)package["DocumentId"]);
            var attache = package["Attaches"][0];
            Assert.AreEqual("dt.xml", (string)attache["Name"]);
            // Json.NET reads the base64 string back into bytes through this explicit cast.
            byte[] packed = (byte[])attache["Value"];
            // DeflateStream reads raw deflate data with no zlib header, so this inflates only if
            // the client wrote that format.
            using (var inflate = new DeflateStream(new MemoryStream(packed), CompressionMode.Decompress))
            using (var result = new MemoryStream())
            {
                inflate.CopyTo(result);
                CollectionAssert.AreEqual(xml, result.ToArray());
            }
            using (var md5 = System.Security.Cryptography.MD5.Create())
                CollectionAssert.AreEqual(md5.ComputeHash(packed), (byte[])attache["Md5"]);
        }

        [TestMethod]
        public void RefusedLoginReturnsFalse()
        {
            // An empty answer to the login makes Login return false.
            string url = Serve(1, (path, auth, body) => "");
            Assert.IsFalse(new ShareClient(url, "07", "S0712345", false).Login("user", "wrong"));
        }

        /// <summary>
        /// Answers the given number of POSTs on 127.0.0.1 with the handler's text; returns the base url.
        /// </summary>
        internal static string Serve(int requests, System.Func<string, string, string, string> handler)
        {
            // Binding a TcpListener to port 0 lets the system pick a free port, which is released
            // again so HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash, which this base url does.
            string url = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                for (int i = 0; i < requests; i++)
                {
                    // GetContext blocks until the next request, so the loop ends only after the
                    // given number of requests has arrived.
                    var ctx = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    // The header lookup gives null when no Authorization header was sent.
                    byte[] answer = Encoding.UTF8.GetBytes(handler(ctx.Request.Url.AbsolutePath, ctx.Request.Headers["Authorization"], body));
                    // The connection is closed after each answer, and the exact length is sent, so
                    // the client reads the whole reply without waiting for more.
                    ctx.Response.KeepAlive = false;
                    ctx.Response.ContentLength64 = answer.Length;
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
                // Once the given number of requests is answered, the listener stops, so later
                // requests to this url fail.
                listener.Stop();
            });
            return url;
        }
    }
}
