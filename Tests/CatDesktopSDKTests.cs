/*
 * Exercises the desktop SDK services against small SQLite catalog files built in the temp folder,
 * and checks several in-memory helpers. CData builds encrypted row payloads with the fixed Key and
 * IV, and OneShotEncryption hands the service the same pair, so rows written by the test can be
 * read back. NewDatabase runs one multi-statement script and returns a file path that the calling
 * test owns. Each database test clears the SQLite connection pools in finally before deleting its
 * file, so no pooled connection still holds it open. The remaining tests cover the code mapping,
 * length-prefixed compression, request hashing and message serialization round trips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Cat.Desktop.SDK;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Models;
using Cat.Desktop.SDK.Services;
using Cat.Sync.SQLite.SDK.Models;
using MessagePack;
using Microsoft.Data.Sqlite;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json;

namespace Tests
{
    [TestClass]
    public class CatDesktopSDKTests
    {
        /// <summary>
        /// Fixed 32-byte AES-256 key. CData encrypts with it and OneShotEncryption passes it to the
        /// service, so both sides change together if it changes.
        /// </summary>
        static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)(i * 7)).ToArray();
        /// <summary>
        /// 16 bytes, the AES block size that a CBC IV must have. It is shared with
        /// OneShotEncryption in the same way as Key.
        /// </summary>
        static readonly byte[] IV = Enumerable.Range(1, 16).Select(i => (byte)(i * 3)).ToArray();

        /// <summary>
        /// CData as the catalog holds it: Base64(AES-256-CBC(optional gzip(MessagePack map))).
        /// </summary>
        static string CData(Dictionary<string, object> map, bool gzip)
        {
            // Serializes the dictionary as a MessagePack map, so keys keep their exact spelling
            // and case. The first test uses this to store both capitalized and lowercase keys.
            byte[] data = MessagePackSerializer.Serialize(map);
            if (gzip)
            {
                using var packed = new MemoryStream();
                // The inner using closes the GZipStream before ToArray, which writes the gzip
                // trailer; reading packed inside the block would give an incomplete stream.
                using (var zip = new GZipStream(packed, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                data = packed.ToArray();
            }
            // Aes.Create defaults to CBC with PKCS7 padding, so TransformFinalBlock pads to whole
            // 16-byte blocks; for example, a 20-byte payload becomes 32 bytes of ciphertext before
            // Base64.
            using var aes = Aes.Create();
            using var encryptor = aes.CreateEncryptor(Key, IV);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// Creates a uniquely named database file in the temp folder and runs sql as one command.
        /// Microsoft.Data.Sqlite executes each semicolon-separated statement in turn, so a single
        /// call both creates the tables and inserts the rows.
        /// </summary>
        static string NewDatabase(string sql)
        {
            string path = Path.Combine(Path.GetTempPath(), "cat_" + Guid.NewGuid().ToString("N") + ".db");
            using var connection = new SqliteConnection("Data Source=" + path);
            connection.Open();
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
            return path;
        }

        /// <summary>
        /// Makes an SQL string literal by doubling embedded single quotes, so a'b becomes 'a''b'.
        /// Base64 contains no quotes, so for payloads it only adds the outer pair.
        /// </summary>
        static string Quote(string s) => "'" + s.Replace("'", "''") + "'";

        [TestMethod]
        public void TreeServiceDecryptsDescriptionsFromCatalogFile()
        {
            SqliteTypesInitializer.Initialize();
            var unit = Guid.NewGuid();
            // horses is gzipped and uses capitalized keys, while asses is plain and uses lowercase
            // keys. The names asserted below show the service reads both forms and matches keys
            // regardless of case.
            string horses = CData(new Dictionary<string, object> { ["TreeName"] = "Лошади", ["Name"] = "Лошади живые" }, true);
            string asses = CData(new Dictionary<string, object> { ["treename"] = "Ослы", ["name"] = "Ослы живые" }, false);
            // ID 1 carries a unit Guid in EdIzm, ID 2 has no unit, and ID 3 has an end date before
            // the query date. Rows are inserted out of code order; code and ViewOrder agree here,
            // so the sorted result fits either ordering.
            string path = NewDatabase(
                "create table TnvedTree(ID integer, Code text, TreeName text, Name text, EdIzm text, StartDate text, EndDate text, LangID integer, Is10 integer, Parent integer, ViewOrder integer, CData text);" +
                $"insert into TnvedTree values (2, '0101300000', null, null, null, '2020-01-01 00:00:00', null, 1, 1, 1, 2, {Quote(asses)});" +
                $"insert into TnvedTree values (1, '0101210000', null, null, '{unit}', '2020-01-01 00:00:00', null, 1, 1, 1, 1, {Quote(horses)});" +
                $"insert into TnvedTree values (3, '0101290000', null, null, null, '2020-01-01 00:00:00', '2023-12-31 00:00:00', 1, 1, 1, 3, {Quote(horses)});");
            try
            {
                var service = new TreeService(path, new OneShotEncryption());

                // The % pattern selects only 0101210000. The description gets TreeName and Name
                // from the decrypted payload, and CData comes back null once it has been read.
                var description = service.GetDescription(new DateTime(2024, 1, 1), "010121%").Single();
                Assert.AreEqual("Лошади", description.TreeName);
                Assert.AreEqual("Лошади живые", description.Name);
                Assert.IsNull(description.CData);

                // ID 3 has ended by the query date, so only IDs 1 and 2 remain, in code order.
                // EdIzm becomes UnitId (null when the column is null), ID becomes Key, and the
                // integer 1 in Is10 becomes true.
                var actual = service.GetActual(new DateTime(2024, 1, 1)).Cast<TnvedDto>().ToList();
                CollectionAssert.AreEqual(new[] { "0101210000", "0101300000" }, actual.Select(p => p.Code).ToList());
                CollectionAssert.AreEqual(new[] { "Лошади живые", "Ослы живые" }, actual.Select(p => p.Name).ToList());
                Assert.AreEqual(unit, actual[0].UnitId);
                Assert.IsNull(actual[1].UnitId);
                Assert.AreEqual(1, actual[0].Key);
                Assert.IsTrue(actual[0].Is10);
                // The single row left out of GetActual is the one GetExpiredCount reports.
                Assert.AreEqual(1, service.GetExpiredCount(new DateTime(2024, 1, 1)));
            }
            finally
            {
                // Releases pooled connections opened by the service so File.Delete can remove the
                // file.
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        [TestMethod]
        public void AdditionalCodesStartingAfterTheDateAreLeftOut()
        {
            // One code for the same product started before the query date and one starts after it.
            // The count and the list must both leave out the later code.
            string path = NewDatabase(
                "create table TnvedDopCodes(Tnved text, ID integer, ParentID integer, Code text, Name text, StartDate text, EndDate text);" +
                "insert into TnvedDopCodes values ('0101210000', 1, null, '01', 'с 2020 года', '2020-01-01 10:00:00', null);" +
                "insert into TnvedDopCodes values ('0101210000', 2, null, '02', 'с 2025 года', '2025-01-01 00:00:00', null);");
            try
            {
                var service = new TreeService(path, new OneShotEncryption());
                Assert.AreEqual(1, service.GetAdditionalCount(new DateTime(2024, 1, 1)));
                // The start time of day on the first row does not exclude it, because its start
                // date is well before the query date.
                Assert.AreEqual(1, service.GetAdditional(new DateTime(2024, 1, 1)).Single().ID);
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        /// <summary>
        /// The program's EncryptionService, a new one a call: it keeps one decryptor a thread, and
        /// Mono's AES transforms can't be reused (CanReuseTransform is false) as .NET Framework's can.
        /// </summary>
        class OneShotEncryption : IEncryptionService
        {
            /// <summary>
            /// Builds the options on each access from Base64 of the shared Key and IV, the form
            /// CatalogsEncryptionOptions takes.
            /// </summary>
            static CatalogsEncryptionOptions Options => new CatalogsEncryptionOptions(Convert.ToBase64String(Key), Convert.ToBase64String(IV));
            /// <summary>
            /// Each call creates and disposes its own EncryptionService, so no transform is used
            /// for more than one call.
            /// </summary>
            public byte[] Encrypt(byte[] data) { using var service = new EncryptionService(Options); return service.Encrypt(data); }
            public byte[] Decrypt(byte[] data) { using var service = new EncryptionService(Options); return service.Decrypt(data); }
        }

        [TestMethod]
        public void ObfuscationRoundTripsDigitCodesOnly()
        {
            var service = new TnvedCodeObfuscationService();
            Assert.AreEqual("8546424824", service.Obfuscate("8703231981"));
            Assert.AreEqual("8703231981", service.Deobfuscate("8546424824"));
            // Surrounding spaces do not survive the round trip; the bare code comes back.
            Assert.AreEqual("0101210000", service.Deobfuscate(service.Obfuscate(" 0101210000 ")));
            // Input containing a letter or a leading minus is returned unchanged, and so is the
            // empty string.
            Assert.AreEqual("87A3", service.Obfuscate("87A3"));
            Assert.AreEqual("-8703", service.Obfuscate("-8703"));
            Assert.AreEqual("", service.Obfuscate(""));
        }

        [TestMethod]
        public void CompressionRoundTripsWithLengthPrefix()
        {
            var service = new CompressionService();
            // Two hundred copies of one phrase give highly repetitive input, so the packed form
            // must be shorter than the original.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Ставка ввозной пошлины; ", 200)));
            byte[] packed = service.Compress(data);
            // The first four bytes, read with BitConverter, hold the uncompressed length in bytes.
            Assert.AreEqual(data.Length, BitConverter.ToInt32(packed, 0));
            Assert.IsTrue(packed.Length < data.Length);
            CollectionAssert.AreEqual(data, service.Decompress(packed));
            // Empty input also survives the round trip, with its length prefix of zero.
            CollectionAssert.AreEqual(new byte[0], service.Decompress(service.Compress(new byte[0])));
        }

        [TestMethod]
        public void MnrQueriesFindMeasuresByCodePrefixDateAndDirection()
        {
            SqliteTypesInitializer.Initialize();
            var obfuscation = new TnvedCodeObfuscationService();
            Guid docType = Guid.NewGuid(), act = Guid.NewGuid(), otherAct = Guid.NewGuid();
            string Code(Guid id, string groupCode, int dir, string end, string regime, string regimes) =>
                $"insert into MNRDocsTnvedCode values ('{id}', '{(dir == 0 ? act : otherAct)}', '{docType}', '{obfuscation.Obfuscate(groupCode)}', 0, 'прим', '2020-01-01 00:00:00', {end}, {regime}, {regimes}, {dir});";
            Guid hit = Guid.NewGuid();
            // Measure rows: 8703 open-ended (the expected match), 8704 (not a prefix of the
            // queried code), 870323 stored with dir 1, 87 already ended, and 870 with regime 1 and
            // the list '10,31'.
            string path = NewDatabase(
                "create table MNRDocsTnvedCode(ID text, DocId text, DocumentId text, GroupCode text, IsException integer, Comment text, StartDate text, EndDate text, Regime integer, Regimes text, Dir integer);" +
                "create table MNRNormAct(ID text, Name text, Nomer text, StartDate text, Description text, EndDate text, Dir integer, CountryId text);" +
                "create table MNRDocument(id text, DocName text, comment text, ShortName text);" +
                $"insert into MNRNormAct values ('{act}', 'Решение Коллегии', '30', '2015-04-21 00:00:00', 'о мерах', null, 0, null);" +
                $"insert into MNRNormAct values ('{otherAct}', 'Другое', '1', '2015-01-01 00:00:00', null, null, 1, null);" +
                $"insert into MNRDocument values ('{docType}', 'Лицензия', null, 'Лиц');" +
                Code(hit, "8703", 0, "null", "null", "null") +
                Code(Guid.NewGuid(), "8704", 0, "null", "null", "null") +
                Code(Guid.NewGuid(), "870323", 1, "null", "null", "null") +
                Code(Guid.NewGuid(), "87", 0, "'2023-01-01 00:00:00'", "null", "null") +
                Code(Guid.NewGuid(), "870", 0, "null", "1", "'10,31'"));
            try
            {
                var service = new MNRService(path, obfuscation);

                var view = service.GetNotTariffView(new DateTime(2024, 1, 1), "8703231981", 1, "40", false);
                Assert.AreEqual(1, view.Count);
                Assert.AreEqual("8703", view[0].GroupCode);
                Assert.AreEqual(hit, view[0].CodesID);
                Assert.AreEqual("Лицензия", view[0].Document);
                Assert.AreEqual("Решение Коллегии", view[0].NormAct);
                Assert.AreEqual(2, service.GetNotTariffView(new DateTime(2024, 1, 1), "8703231981", 1, "40", true).Count);
                // With regime 10 one more row matches than with regime 40; the 870 row is the only
                // one with a regime list, and that list contains 10.
                Assert.AreEqual(2, service.GetNotTariffView(new DateTime(2024, 1, 1), "8703231981", 1, "10", false).Count);
                Assert.AreEqual(1, service.GetNotTariffView(new DateTime(2024, 1, 1), "8703231981", 2, "40", false).Count);

                // Takes the same kind of filters as a request object. Each result echoes the
                // requested code in Tnved and exposes the matched row's ID as SplitCodesID.
                var products = service.GetMNRProducts(new MNRRequest { TnvedCodes = new List<string> { "8703231981" }, Date = new DateTime(2024, 1, 1), Regime = "40", Direction = 0 });
                Assert.AreEqual(1, products.Count);
                Assert.AreEqual("8703231981", products[0].Tnved);
                Assert.AreEqual(hit, products[0].DocsTnvedCode.SplitCodesID);
                Assert.AreEqual("8703", products[0].DocsTnvedCode.GroupCode);
                Assert.AreEqual("30", products[0].NormAct.Nomer);
                Assert.AreEqual("Лиц", products[0].Document.ShortName);
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        [TestMethod]
        public void RateRequestHashIsEqualOnlyForEqualRequests()
        {
            // Builds a request key with CountryId fixed to Guid.Empty and lets SetHash fill Hash
            // from the other fields.
            RateRequestKeyDto Key(string tnved, Guid rateId, DateTime date)
            {
                var dto = new RateRequestKeyDto { RateId = rateId, Date = date, Tnved = tnved, CountryId = Guid.Empty };
                RateRequestKeyHashCalculator.SetHash(dto);
                return dto;
            }
            Guid rate = Guid.NewGuid();
            var date = new DateTime(2024, 1, 5);
            var first = Key("8703231981", rate, date);
            // 28 characters is the Base64 length of a 20-byte value.
            Assert.AreEqual(28, first.Hash.Length);
            Assert.AreEqual(first.Hash, Key("8703231981", rate, date).Hash);
            // Letter case in the code does not change the hash, but a different code, rate or day
            // does.
            Assert.AreEqual(Key("87032319ab", rate, date).Hash, Key("87032319AB", rate, date).Hash);
            Assert.AreNotEqual(first.Hash, Key("8703231982", rate, date).Hash);
            Assert.AreNotEqual(first.Hash, Key("8703231981", Guid.NewGuid(), date).Hash);
            Assert.AreNotEqual(first.Hash, Key("8703231981", rate, date.AddDays(1)).Hash);

            // The second request hashes the same as the first, so only one entry is kept, and it
            // is the first object that was added.
            var requests = new Dictionary<string, RateRequestResult>();
            requests.AddRateRequestIfNotExists(first);
            requests.AddRateRequestIfNotExists(Key("8703231981", rate, date));
            Assert.AreSame(first, requests.Single().Value.Key);
        }

        [TestMethod]
        public void MessageSerializerRoundTripsNotificationsAndRejectsForeignTypes()
        {
            var catalogs = new List<SQLiteBatchResponse.CatalogModel>
            {
                new SQLiteBatchResponse.CatalogModel
                {
                    Id = Guid.NewGuid(),
                    Name = "ТН ВЭД",
                    History = { new SQLiteBatchResponse.CatalogHistoryModel { Date = new DateTime(2024, 1, 5), Description = "Изменения", Version = 12 } }
                }
            };
            // The round trip goes through a string, and Deserialize returns the concrete message
            // type, so the cast recovers the version and the nested catalog history.
            var back = (BackgroundSynchronizationSucceed)MessageSerializer.Deserialize(MessageSerializer.Serialize(new BackgroundSynchronizationSucceed(3, catalogs)));
            Assert.AreEqual(3, back.StructVersion);
            Assert.AreEqual(nameof(BackgroundSynchronizationSucceed), back.MessageType);
            Assert.AreEqual(catalogs[0].Id, back.CatalogsInfo.Single().Id);
            Assert.AreEqual("ТН ВЭД", back.CatalogsInfo[0].Name);
            Assert.AreEqual(12, back.CatalogsInfo[0].History.Single().Version);

            // A wrapper round trip also keeps its inner message's own type and fields.
            var wrapped = (MessageWrapper)MessageSerializer.Deserialize(MessageSerializer.Serialize(
                new MessageWrapper { CorrelationId = "42", Message = new CatalogsUpdateFailed(UpdateFailureType.WrongHash, 3) }));
            Assert.AreEqual("42", wrapped.CorrelationId);
            Assert.AreEqual(UpdateFailureType.WrongHash, ((CatalogsUpdateFailed)wrapped.Message).FailureType);

            // JSON whose $type names a type outside the message classes. Deserialize must throw
            // JsonSerializationException instead of building that object.
            string foreign = "{\"$type\":\"System.IO.FileInfo, mscorlib\",\"fileName\":\"x\"}";
            Assert.ThrowsException<JsonSerializationException>(() => MessageSerializer.Deserialize(foreign));
        }
    }
}
