/*
 * Tests the parts of G47DiffRunner in the order a run uses them: option parsing, reading an ids
 * file, fetching declarations through Flurl, mapping a cloud declaration to a GTD, comparing G47
 * lines of an old and a new GTD, and the exit codes. The fetch test registers a stub token
 * provider through Bootstrap and replaces Flurl's global HttpClientFactory. The new factory sends
 * every request to a local HttpListener started by Serve, and the old factory is put back in
 * finally. Exit codes are reached by reflection on the assembly's entry point and its private
 * Report method.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using Cloud.Dto.v1;
using Flurl.Http;
using Flurl.Http.Configuration;
using G47DiffRunner;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Unity;

namespace Tests
{
    [TestClass]
    public class G47DiffRunnerTests
    {
        /// <summary>
        /// Fixed GUIDs let expected reference strings be built by concatenation and read at a
        /// glance.
        /// </summary>
        private static readonly Guid Id1 = new Guid("11111111-1111-1111-1111-111111111111");
        private static readonly Guid Id2 = new Guid("22222222-2222-2222-2222-222222222222");

        [TestMethod]
        public void OptionsParseSourcesAndSettings()
        {
            // Within one --ids value, commas separate references, spaces around them are trimmed
            // and empty items are skipped, while ";3" sets a version. A second --ids appends, so
            // Id2 appears once without a version and once with 5. When --take is given twice the
            // last value, 7, wins.
            Assert.IsTrue(Options.TryParse(new[] { "--ids", " " + Id1 + ";3 ,," + Id2, "--ids", Id2 + ";5", "--take", "5", "--take", "7",
                "--parallel", "4", "--test-env", "--db", "--verbose" }, out var options, out var error), error);
            CollectionAssert.AreEqual(new[] { Id1 + ";3", Id2.ToString(), Id2 + ";5" }, options.Ids.Select(d => d.ToString()).ToArray());
            Assert.AreEqual(7, options.Take);
            Assert.AreEqual(4, options.FetchParallelism);
            // --test-env turns Prod off.
            Assert.IsFalse(options.Prod);
            // The value after --db is taken as is, even when it looks like an option.
            Assert.AreEqual("--verbose", options.StsDb);
            // --verbose was taken as the --db value, so Verbose stays false.
            Assert.IsFalse(options.Verbose);
        }

        [TestMethod]
        public void OptionsRejectBadLaunches()
        {
            // Each launch is paired with the start of its expected error text. The null for --help
            // means TryParse fails with no error text. A ";" with nothing after it is a bad
            // version rather than no version.
            var cases = new Dictionary<string[], string>
            {
                { new string[0], "не заданы аргументы" },
                { new[] { "--help" }, null },
                { new[] { "--verbose" }, "не задан источник деклараций" },
                { new[] { "--ids", Id1.ToString(), "--ids-file", "list.txt" }, "источник деклараций должен быть один" },
                { new[] { "--ids", Id1 + ";" }, "--ids: не число в версии" },
                { new[] { "--ids", "abc" }, "--ids: не guid — abc" },
                { new[] { "--ids", Id1.ToString(), "--take", "0" }, "--take: ожидается положительное число" },
                { new[] { "--ids", Id1.ToString(), "--skip", "x" }, "--skip: ожидается неотрицательное число" },
                { new[] { "--ids", Id1.ToString(), "--user-id", "nope" }, "--user-id: не guid — nope" },
                { new[] { "--ids", Id1.ToString(), "--temp" }, "--temp без значения" },
                { new[] { "--ids", Id1.ToString(), "-x" }, "неизвестный аргумент -x" },
            };
            // The keys are arrays, which compare by reference, so every case is its own entry, and
            // each one is checked alone.
            foreach (var c in cases)
            {
                Assert.IsFalse(Options.TryParse(c.Key, out _, out var error), string.Join(" ", c.Key));
                if (c.Value == null)
                    Assert.IsNull(error);
                else
                    StringAssert.StartsWith(error, c.Value);
            }
        }

        [TestMethod]
        public void DeclarationSourceReadsIdsFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "g47ids-" + Guid.NewGuid() + ".txt");
            try
            {
                // The file mixes a "#" comment line, a blank line, a padded "id ; version" line
                // and a bare id. Only the last two become references, and they are trimmed.
                File.WriteAllLines(path, new[] { "# выборка", "", "  " + Id1 + " ; 7 ", Id2.ToString() });
                // Parsing only stores the path. The file is read by each Resolve call, which is
                // why rewriting or deleting it below changes the outcome.
                Options.TryParse(new[] { "--ids-file", path }, out var options, out _);
                var refs = DeclarationSource.Resolve(options, _ => { });
                CollectionAssert.AreEqual(new[] { Id1 + ";7", Id2.ToString() }, refs.Select(r => r.ToString()).ToArray());

                File.WriteAllLines(path, new[] { Id1.ToString(), "", Id1 + ";x" });
                var ex = Assert.ThrowsException<InvalidOperationException>(() => DeclarationSource.Resolve(options, _ => { }));
                StringAssert.EndsWith(ex.Message, ", строка 3: не число в версии — x");

                File.Delete(path);
                // A missing file surfaces as FileNotFoundException, not as the
                // InvalidOperationException used for bad content.
                Assert.ThrowsException<FileNotFoundException>(() => DeclarationSource.Resolve(options, _ => { }));
            }
            finally
            {
                // File.Delete does nothing when the file is already gone, so this cleanup also
                // works after the delete above.
                File.Delete(path);
            }
        }

        [TestMethod]
        public void FetcherLoadsDeclarationsFromCloudApi()
        {
            var tokens = new TokenProvider { Token = "tok-1" };
            // The callback lets the test add its stub provider to the registrations Bootstrap
            // makes, so the fetcher gets its token from the stub.
            Bootstrap.RegisterDependecies(c => c.RegisterInstance<IAccessTokenProviderService>(tokens));
            var requests = new ConcurrentBag<string>();
            // Two requests are served. The reference without a version never reaches the API,
            // leaving Id1 version 3 (answered with success) and Id2 version 4 (answered with
            // Success false).
            int port = Serve(2, (query, auth) =>
            {
                requests.Add(auth + " " + query);
                return query.Contains("version=3")
                    ? "{\"Success\":true,\"Declaration\":{\"Id\":\"" + Id1 + "\",\"Goods\":[]},\"Version\":3}"
                    : "{\"Success\":false,\"Message\":\"нет версии\"}";
            });
            // The cloud address of STS.Info is a fixed internet name: requests are turned to the local server.
            var settings = FlurlHttp.GlobalSettings;
            // The global factory is kept so it can be restored in finally; other tests using Flurl
            // would otherwise keep going to the local port.
            var oldFactory = settings.HttpClientFactory;
            settings.HttpClientFactory = new LocalFactory(port);
            try
            {
                var fetcher = new CloudDeclarationFetcher(2);
                // A non-blank token makes WarmUpAccessToken return null.
                Assert.IsNull(fetcher.WarmUpAccessToken());
                var refs = new[] { new DeclarationRef(Id1, 3), new DeclarationRef(Id2, null), new DeclarationRef(Id2, 4) };
                // The consuming enumeration ends when the fetcher marks the collection complete.
                // The 30-second token makes a stalled fetch throw OperationCanceledException
                // instead of blocking the test forever.
                var items = fetcher.Start(refs).GetConsumingEnumerable(new CancellationTokenSource(30000).Token)
                    .ToDictionary(i => i.Reference.ToString());

                // Every reference yields exactly one item, holding either a declaration or an
                // error, keyed by the reference's text form.
                Assert.AreEqual(3, items.Count);
                Assert.AreEqual(Id1, items[Id1 + ";3"].Declaration.Id);
                StringAssert.StartsWith(items[Id2.ToString()].Error.Message, "Не известна версия ДТ.");
                // A refusal from the API keeps the server's message behind a "CloudAPI: " prefix.
                Assert.AreEqual("CloudAPI: нет версии", items[Id2 + ";4"].Error.Message);
                // AreEquivalent ignores order because the fetches may run in parallel. Each entry
                // is the Authorization header followed by the query string.
                CollectionAssert.AreEquivalent(new[]
                {
                    "Bearer tok-1 ?declarationId=" + Id1 + "&version=3",
                    "Bearer tok-1 ?declarationId=" + Id2 + "&version=4",
                }, requests.ToArray());

                // A token of only whitespace counts as missing, and warming up then throws.
                tokens.Token = " ";
                Assert.ThrowsException<InvalidOperationException>(() => fetcher.WarmUpAccessToken());
            }
            finally
            {
                settings.HttpClientFactory = oldFactory;
            }
        }

        [TestMethod]
        public void MapperBuildsGtdFromCloudDeclaration()
        {
            // The configuration holds only the GoodsMeasurementType to GTDGoody map, which is all
            // Map needs here.
            var mapper = new MapperConfiguration(cfg => cfg.CreateMap<GoodsMeasurementType, GTDGoody>()).CreateMapper();
            var declaration = new DeclarationType
            {
                Goods = new[]
                {
                    new GoodsType { Key = 7, Measurement = new GoodsMeasurementType { StatisticalCost = 12.3400m } },
                    new GoodsType { Key = 3 },
                },
                ChildGoods = new[] { new GoodsType { Key = 9, Measurement = new GoodsMeasurementType { StatisticalCost = 5.000m } } },
            };

            var gtd = new LegacyDeclarationV1Mapper(mapper).Map(declaration);

            // Goods keep their source order and keys: 7 and then 3. The good without a Measurement
            // still maps.
            CollectionAssert.AreEqual(new[] { 7, 3 }, gtd.Goodys.Select(g => g.Key).ToArray());
            // StatisticalCost lands in g46 without trailing zeros: 12.3400 prints as 12.34, and
            // the child good's 5.000 in ListGoodys prints as 5.
            Assert.AreEqual("12.34", gtd.Goodys[0].g46.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.AreEqual("5", gtd.ListGoodys[0].g46.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Every object built by the mapper points back to the new GTD through MainObject,
            // including the good without a measurement and the g14 part.
            Assert.AreSame(gtd, gtd.Goodys[1].MainObject);
            Assert.AreSame(gtd, gtd.g14.MainObject);
            // The GTD comes out of mapping not loading, with its currency list marked as loaded.
            Assert.IsFalse(gtd.IsDataLoading);
            Assert.IsTrue(gtd.IsLoadCurrencyList);
            Assert.ThrowsException<ArgumentNullException>(() => new LegacyDeclarationV1Mapper(mapper).Map(null));
        }

        [TestMethod]
        public void ComparerReportsG47Differences()
        {
            // Equal values in another decimal scale, and a total good on one side only, are no difference.
            var same = Gtd(new[] { 1.0m });
            same.Goodys.Add(new GTDGoody(same) { IsTotalGoody = true });
            // The third argument is the limit that is checked between goods; 10 is above anything
            // these cases produce.
            Assert.AreEqual(0, G47Comparer.Compare(Gtd(new[] { 1.00m }), same, 10).Count);

            // Only the last line is pinned, and exactly one line may name the amount. Δ is old
            // minus new: 10 − 12 = −2. The prefix gives the good number, the good's kind, its g33
            // code, the G47 row and the payment code.
            var diffs = G47Comparer.Compare(Gtd(new[] { 10m }), Gtd(new[] { 12m }), 10);
            Assert.AreEqual("товар #1 (Standard, ТНВЭД 8703) строка 1 [1010]: Сумма — старый=10, новый=12 (Δ=-2)", diffs.Last());
            Assert.AreEqual(1, diffs.Count(d => d.Contains("Сумма —")));

            // When the numbers of goods differ, that single line is the whole result and no good
            // is compared.
            CollectionAssert.AreEqual(new[] { "разное число товаров: старый=1, новый=2" },
                G47Comparer.Compare(Gtd(new[] { 1m }), Gtd(new[] { 1m }, new[] { 1m }), 10));
            // Within a good, a different number of G47 rows is reported before any row comparison.
            StringAssert.StartsWith(G47Comparer.Compare(Gtd(new[] { 1m }), Gtd(new[] { 1m, 2m }), 10)[0],
                "товар #1 (Standard, ТНВЭД 8703): разное число строк гр.47 — старый=1, новый=2");

            // The limit is checked between goods: the second good is not compared.
            var limited = G47Comparer.Compare(Gtd(new[] { 1m }, new[] { 1m }), Gtd(new[] { 2m }, new[] { 2m }), 1);
            // With limit 1, the first good's difference is reported and the check between goods
            // stops the run before the second.
            Assert.IsTrue(limited.Any(d => d.StartsWith("товар #1")));
            Assert.IsFalse(limited.Any(d => d.StartsWith("товар #2")));
        }

        [TestMethod]
        public void ProgramExitCodes()
        {
            var assembly = typeof(Options).Assembly;
            // No arguments and --help both end with exit code 2.
            Assert.AreEqual(2, assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
            Assert.AreEqual(2, assembly.EntryPoint.Invoke(null, new object[] { new[] { "--help" } }));

            // Report is private and static, so it is reached by reflection. It returns 0 when
            // everything compared without differences, and 1 once any declaration differs or
            // failed.
            var report = assembly.GetType("G47DiffRunner.Program").GetMethod("Report", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.AreEqual(0, report.Invoke(null, new object[] { new RunSummary { Total = 2, Compared = 2 } }));
            Assert.AreEqual(1, report.Invoke(null, new object[] { new RunSummary { Total = 2, Compared = 2, WithDifferences = 1 } }));
            Assert.AreEqual(1, report.Invoke(null, new object[] { new RunSummary { Total = 2, Compared = 1, Failed = 1 } }));
        }

        /// <summary>
        /// Builds one good per array, with GoodyNum counting from 1 and g33 set to 8703. Each
        /// amount in the array becomes a G47 row with payment code 1010. Goodys is cleared first so
        /// the goods match the arrays exactly, whatever the GTD constructor adds.
        /// </summary>
        private static GTD Gtd(params decimal[][] goods)
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            for (int i = 0; i < goods.Length; i++)
            {
                var goody = new GTDGoody(gtd) { GoodyNum = i + 1, g33 = "8703" };
                foreach (var amount in goods[i])
                    goody.g47.List.Add(new G47Item { PaymentModeCode = "1010", PaymentAmount = amount });
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        /// <summary>
        /// Answers the given number of requests with the handler's JSON (handler gets the query and the Authorization header).
        /// </summary>
        private static int Serve(int requests, Func<string, string, string> handler)
        {
            // Port 0 lets the system pick a free port. The probe is stopped so the HttpListener
            // can register it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                // Exactly the given number of requests is answered, then the listener stops. If
                // fewer arrive, the task stays blocked in GetContext.
                for (int i = 0; i < requests; i++)
                {
                    var ctx = listener.GetContext();
                    // Only the declaration endpoint reaches the handler, with the raw query
                    // (leading "?" included) and the Authorization header. Other paths get an
                    // empty JSON object.
                    string answer = ctx.Request.Url.AbsolutePath == "/api/v1/declaration"
                        ? handler(ctx.Request.Url.Query, ctx.Request.Headers["Authorization"])
                        : "{}";
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.ContentType = "application/json";
                    // Each answer closes its connection, and ContentLength64 gives the client the
                    // exact body size.
                    ctx.Response.KeepAlive = false;
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                listener.Stop();
            });
            return port;
        }

        /// <summary>
        /// Returns whatever Token holds at the moment of the call and ignores forceRefresh, so the
        /// test can change the token between calls.
        /// </summary>
        private sealed class TokenProvider : IAccessTokenProviderService
        {
            public string Token;

            public Task<string> GetCloudAccessToken(bool forceRefresh) => Task.FromResult(Token);
        }

        /// <summary>
        /// Wraps the default message handler, so every client Flurl creates while this factory is
        /// installed sends its requests to the local port.
        /// </summary>
        private sealed class LocalFactory : DefaultHttpClientFactory
        {
            private readonly int _port;

            public LocalFactory(int port) { _port = port; }

            public override HttpMessageHandler CreateMessageHandler() => new ToLocal(_port, base.CreateMessageHandler());
        }

        private sealed class ToLocal : DelegatingHandler
        {
            private readonly int _port;

            public ToLocal(int port, HttpMessageHandler inner) : base(inner) { _port = port; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Path and query are kept while scheme, host and port are replaced, so a request
                // to the fixed https cloud name reaches the local HTTP listener.
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Host = "127.0.0.1", Port = _port }.Uri;
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
