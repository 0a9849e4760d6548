/*
 * These tests drive WebWorker.SaveFromWeb through LocalProxy, a loopback HTTP proxy that answers
 * each request from a function of its URL and records the URLs in order. The Kazakh feed is
 * fetched over HTTPS, so the proxy also accepts CONNECT and completes TLS with the test
 * certificate, and the test accepts any server certificate while it runs. Database.context is set
 * to null, so a run that reaches the currency lookup ends in a NullReferenceException, and the
 * recorded URLs show which feeds were asked for and in what order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using CurrencyExtension;
using CurrencyLibrary.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// 007: the banks' feeds come from a proxy on 127.0.0.1 handed in through IProxy. There is no
    /// SQL Server here, so a download runs up to its first currency lookup in Database.context.
    /// CurrencyAdapter (the rate lookup and its fallback to the latest earlier rate) can't load
    /// under Mono: its interface returns WPF UserControls, and the fallback is a SQL Server query.
    /// </summary>
    [TestClass]
    public class CurrencyLibraryTests
    {
        // Self-signed test certificate for CN=nationalbank.kz (PKCS#12, empty password), used
        // only by the proxy's TLS tunnel below.
        const string TestPfx =
            "MIIGCQIBAzCCBc8GCSqGSIb3DQEHAaCCBcAEggW8MIIFuDCCArcGCSqGSIb3DQEHBqCCAqgwggKkAgEAMIICnQYJKoZIhvcN" +
            "AQcBMBwGCiqGSIb3DQEMAQMwDgQIWgTBuYG0n/0CAggAgIICcN7Fy0SRhyozuUjrnZd6ws7eL7Kpna233uYSkGIz344DlzYB" +
            "sd2BLXztUEmmmEE/a4XEpWfwOZshd2xukiM8a1mFDSIZNSsawkep3nCWFI4AaEOwOyJAUbxi2hw+VtZzY6iYMj8m8hgaH7Jy" +
            "vvydpcPKaG7isEIvRIzCcBc7U+FIgMIO2JceCw/U/iv8c3MLDj/SPRQ8N5Qq2qFFeOvFsAR4nyTcUQAmOr3OxMWY0ZlFe+NQ" +
            "LtjrBL6xPk1dvKGqo+Fzd46ypAS6re6LnMX2c7jtq2H7i8IZvOhyTNr72Nt0tyKWpa34ZoP4rcrGzeGOdmP8o/GRVbrpPn8n" +
            "2kHaAIMpJYSYir4SGyJz/eHml4VKubaEylcs50bdFfTWo95XyYl+dRhNxO3q+6FNwcaBLYpfELcH/RemLAKNNVLPYwzUTlYq" +
            "8LSee3eajuj2d1y289x1lmMZQ+9hHrYlVS9W4YyUvqA4Ah/+4kKvJdT7NDh8loXOP9+2iKxdo/EtNhVThe8MpC9zYLvRgSUS" +
            "ZMTswIi8C1Yt25Tf84dGbwghHPLEEORVAl5EsFUBmGNfpRHO8u2JBiBEeNNm1r4w0M3QOIdYnBzku8+kBFoF9gDOCSfzrdQu" +
            "1WprpqMgGQFy/68gg/fs+iGt5oe7hwQLkEGx2Wn0PiP7Mi7sQJLcxx0m0O23qf+UMpIw3yaYhpYUvZEDPVCUnWIdL1Dk80Rp" +
            "Eix67S0S2hKrsB9H/OU0z1QQvltGdy1+7ljSY/pYia5C+jJD1kv9aTanY+qnlZ7J7IFPrj2RZcz6VNWZnAhPP0c609xWyu78" +
            "3zLRveUtEK2ro/P3CjCCAvkGCSqGSIb3DQEHAaCCAuoEggLmMIIC4jCCAt4GCyqGSIb3DQEMCgECoIICpjCCAqIwHAYKKoZI" +
            "hvcNAQwBAzAOBAiSjOiQy9pY8QICCAAEggKAIrTAQxm/Mdf5zKCY0Hd6LDS4IWamZXv3ywUMnhM6sInmIAXBYhJeAir4sd4S" +
            "bwf3rJdLgmaBsOmQvLBmqQkEHvSM7U8KbmJNV9r81IXYpi1ycaqqQCYuwZU1jaanIHawM7MhnEXRWc4+tfcYeGuJmNLYz8FF" +
            "6sBk3hhEXrEJ1hCqts42+0ym1SnQjCfwLyC+wwO3ZCsQqzrIn3khUQuO1vC7nW8YuEeZjOQZAg62DGrUw9FuxeU50zjcARCu" +
            "ALiIUaV9Qn82eibHV3abUamPRtPOZ32NCCMy3f4+zXctBNmMsORKg8Mx21oPWHpBx+sodvr3GiSdXtn3dHWXOAaNSc2oFDZC" +
            "HNcrPHj7gZnCX9axX8SdfAQlR1bsWuqdUGK6ie2BFq1G0FVEmP2rnTnpITF4KvVKzmhCSVOQiUPyWxaWTr2wv6clV5wydijo" +
            "OoVAoGMpt43bMLO+QeXbr+BVsebWpqgakNj9qZEA84UjorCTQLFazhhpIIb3ahrBrEyJCC+pUUipz8uqoxJ12VfyldSuyEn3" +
            "wgPck6koMhSlP5wePF0rr/tBfJ4ZN+2+xOEp8FRgPBdDfg2z6/1zAkHjxF/hOAjHCfAx8XfCHWV6syEjKLvq4ijIJKijnYdS" +
            "YFAShHnLG9En9wJHEPqKEjJcEmezZMgjcDOJS0L9ZxoyC4xvPyF24xYj9mtJtB1YS0NSnq26JsECYqfp1qvt0g0zW7plD7WF" +
            "y4NoJBeXIY0fhI6jMfka3VlkBR8dUG3eQhTsPpB+kb9peKQ2z+B/sF5KvlmMpDXQ8UQ7bYgsCSpRfbpcpoBYja4yvzE99YJF" +
            "79mUEfdFsnQ43dOLesqwIe7JozElMCMGCSqGSIb3DQEJFTEWBBTXaigh89zAGdKlHAj8lyDz8FicUDAxMCEwCQYFKw4DAhoF" +
            "AAQUKoLKC3jRRn0G4W5J3Yz2Qa85t4MECIkualUAf7TiAgIIAA==";

        /// <summary>
        /// Hands SaveFromWeb a fixed edition, which picks the bank feed it downloads.
        /// </summary>
        class Program : IRequestCountryProgram
        {
            public CountryProgram Value;
            public CountryProgram GetCountryProgram() => Value;
        }

        /// <summary>
        /// An HTTP proxy on 127.0.0.1: it answers plain requests and CONNECT tunnels (TLS with the
        /// test certificate) with the body for the URL, 404 for null, and records the URLs.
        /// </summary>
        class LocalProxy : IProxy, IDisposable
        {
            /// <summary>
            /// Bound to port 0; GetWebProxy reads the port the system assigned.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            readonly Func<string, string> answer;
            /// <summary>
            /// Filled by the serving thread and read by the test after SaveFromWeb returns or
            /// throws.
            /// </summary>
            public readonly List<string> Urls = new List<string>();

            public LocalProxy(Func<string, string> answer)
            {
                this.answer = answer;
                listener.Start();
                // A background thread does not keep the test process alive, and Dispose ends its
                // loop by stopping the listener.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public IWebProxy GetWebProxy() => new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);

            public void Dispose() => listener.Stop();

            /// <summary>
            /// Serves one connection at a time, and each gets one reply and is then closed.
            /// </summary>
            void Serve()
            {
                try
                {
                    while (true)
                        using (var client = listener.AcceptTcpClient())
                        {
                            Stream s = client.GetStream();
                            // Request line as method, target and protocol; a plain proxy request
                            // carries the absolute URL as its target, and that is recorded as it
                            // stands.
                            string[] line = ReadHead(s).Split(' ');
                            if (line[0] != "CONNECT")
                            {
                                Reply(s, line[1]);
                                continue;
                            }
                            // After this reply the client starts its TLS handshake on the same
                            // stream.
                            Write(s, "HTTP/1.1 200 Connection established\r\n\r\n");
                            using (var ssl = new SslStream(s))
                            {
                                // Server side only: no client certificate, TLS 1.2, no revocation
                                // check; the PKCS#12 data is decoded with an empty password.
                                ssl.AuthenticateAsServer(new X509Certificate2(Convert.FromBase64String(TestPfx), ""), false, SslProtocols.Tls12, false);
                                Reply(ssl, "https://" + line[1].Split(':')[0] + ReadHead(ssl).Split(' ')[1]);
                            }
                        }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }

            void Reply(Stream s, string url)
            {
                // Reply runs on the serving thread while the test may read Urls.
                lock (Urls)
                    Urls.Add(url);
                string body = answer(url);
                // A null answer becomes a 404 with an empty body; the length is counted in UTF-8
                // bytes, not characters.
                byte[] b = Encoding.UTF8.GetBytes(body ?? "");
                Write(s, (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + b.Length + "\r\nConnection: close\r\n\r\n");
                s.Write(b, 0, b.Length);
                s.Flush();
            }

            /// <summary>
            /// Status line and headers are plain ASCII.
            /// </summary>
            static void Write(Stream s, string text)
            {
                byte[] b = Encoding.ASCII.GetBytes(text);
                s.Write(b, 0, b.Length);
            }

            /// <summary>
            /// Reads byte by byte and stops at the blank line, so no byte after the head is taken
            /// from the stream; after a CONNECT those bytes are the TLS handshake. Only the first
            /// line is returned, and at end of stream whatever was read so far is used.
            /// </summary>
            static string ReadHead(Stream s)
            {
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int c = s.ReadByte();
                    if (c < 0)
                        break;
                    head.Append((char)c);
                }
                return head.ToString().Split('\r')[0];
            }
        }

        [TestMethod]
        public void KazakhRatesAreReadFromNationalBankThroughTheProxy()
        {
            // A feed with a single USD item, enough for parsing to reach the currency lookup.
            string feed = "<rates><item><title>USD</title><quant>1</quant><description>456.78</description></item></rates>";
            var old = ServicePointManager.ServerCertificateValidationCallback;
            // The callback is process-wide, so it lets the self-signed certificate pass here and
            // is restored in finally.
            ServicePointManager.ServerCertificateValidationCallback = (a, b, c, d) => true;
            try
            {
                // A null context makes the first currency lookup throw the NullReferenceException
                // asserted below.
                Database.context = null;
                // Only a request for the date in dd.MM.yyyy form gets the feed; any other date
                // gets an empty body.
                using (var proxy = new LocalProxy(url => url.Contains("fdate=05.01.2024") ? feed : ""))
                {
                    // The feed is parsed; the run stops at the currency lookup, which needs SQL Server.
                    Assert.ThrowsException<NullReferenceException>(() => WebWorker.SaveFromWeb(new DateTime(2024, 1, 5), proxy, new Program { Value = CountryProgram.Kazakhstan }));
                    // One HTTPS request, rebuilt from the tunnel, with the date in the query.
                    CollectionAssert.AreEqual(new[] { "https://nationalbank.kz/rss/get_rates.cfm?fdate=05.01.2024" }, proxy.Urls);

                    // An empty answer is refused before anything is looked up or saved.
                    var ex = Assert.ThrowsException<Exception>(() => WebWorker.SaveFromWeb(new DateTime(2024, 1, 6), proxy, new Program { Value = CountryProgram.KZT }));
                    // The next day's request gets the empty body.
                    Assert.AreEqual("retuns empty answer!", ex.Message);
                }
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = old;
            }
        }

        [TestMethod]
        public void KyrgyzRatesReadWeeklyThenDailyFeedThroughTheProxy()
        {
            // Weekly rate per 100 units with a comma as decimal separator.
            string weekly = "<CurrencyRates Date=\"01.01.2024\"><Currency ISOCode=\"KZT\"><Nominal>100</Nominal><Value>19,5</Value><ValidFor>6</ValidFor></Currency></CurrencyRates>";
            string daily = "<CurrencyRates Date=\"05.01.2024\"><Currency ISOCode=\"USD\"><Nominal>1</Nominal><Value>89,1234</Value></Currency></CurrencyRates>";
            Database.context = null;
            // Anything other than the two feeds gets a 404.
            using (var proxy = new LocalProxy(url => url.EndsWith("/weekly.xml") ? weekly : url.EndsWith("/daily.xml") ? daily : null))
            {
                // Both feeds are fetched before parsing; parsing stops at the base currency lookup.
                Assert.ThrowsException<NullReferenceException>(() => WebWorker.SaveFromWeb(new DateTime(2024, 1, 5), proxy, new Program { Value = CountryProgram.Kyrgyzstan }));
                // Plain HTTP, so both URLs are recorded as sent: weekly first, then daily.
                CollectionAssert.AreEqual(new[] { "http://www.nbkr.kg/XML/weekly.xml", "http://www.nbkr.kg/XML/daily.xml" }, proxy.Urls);
            }

            // A failed weekly download ends the run: the daily feed is not asked for.
            using (var proxy = new LocalProxy(url => null))
            {
                // The 404 reaches the caller as a WebException.
                Assert.ThrowsException<WebException>(() => WebWorker.SaveFromWeb(new DateTime(2024, 1, 5), proxy, new Program { Value = CountryProgram.KGS }));
                CollectionAssert.AreEqual(new[] { "http://www.nbkr.kg/XML/weekly.xml" }, proxy.Urls);
            }

            // The other editions download nothing.
            using (var proxy = new LocalProxy(url => null))
            {
                // The Ru edition returns without requesting anything and without throwing.
                WebWorker.SaveFromWeb(new DateTime(2024, 1, 5), proxy, new Program { Value = CountryProgram.Ru });
                Assert.AreEqual(0, proxy.Urls.Count);
            }
        }

        [TestMethod]
        public void CountryProgramNameIsTheBaseCurrencyCode()
        {
            // MainWindow looks the base currency up by the edition's enum name.
            Assert.AreEqual("KZT", Enum.GetName(typeof(CountryProgram), CountryProgram.Kazakhstan));
            // Kyrgyzstan and KGS name one value, as do Kazakhstan and KZT, so the tests above can
            // pass either name for the same edition.
            Assert.AreEqual("KGS", Enum.GetName(typeof(CountryProgram), CountryProgram.Kyrgyzstan));
        }
    }
}
