/*
 * Checks two Cat.Sync.SDK helpers: CompressHelper's Base64 text packing with its size threshold,
 * and the shared System.Text.Json options reading a preflight response.
 */
using System;
using System.Text.Json;
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class CatSyncSDKTests
    {
        [TestMethod]
        public void CompressRoundTripsBatchAndPassesShortDataThrough()
        {
            string batch = "[{\"ID\":1,\"Name\":\"шт\"},{\"ID\":2,\"Name\":\"кг\"}]";
            // The limit of 16 is below the batch's UTF-16 size, so the output is gzip. The decoded
            // Base64 starts with the gzip magic bytes 1f 8b.
            string packed = CompressHelper.Compress(batch, 16);
            byte[] raw = Convert.FromBase64String(packed);
            Assert.AreEqual(0x1f, raw[0]);
            Assert.AreEqual(0x8b, raw[1]);
            Assert.AreEqual(batch, CompressHelper.Decompress(packed));
            Assert.AreEqual(batch, CompressHelper.TryDecompress(packed));

            // "abc" is 6 bytes in UTF-16: below the limit it stays raw, at the limit it is gzipped.
            string shortPacked = CompressHelper.Compress("abc", 7);
            // Below the limit the output is only Base64 of the UTF-16 bytes. TryDecompress still
            // returns the original text for it.
            Assert.AreEqual(Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes("abc")), shortPacked);
            Assert.AreEqual("abc", CompressHelper.TryDecompress(shortPacked));
            Assert.AreEqual("abc", CompressHelper.Decompress(CompressHelper.Compress("abc", 6)));
            // Null input gives null instead of throwing.
            Assert.IsNull(CompressHelper.TryDecompress((string)null));
        }

        [TestMethod]
        public void OptionsReadPreflightResponseWithNumericState()
        {
            // State arrives as the number 1, which these options map to UpToDate; row ids are read
            // as long.
            string json = "{\"State\":1,\"ErrorMessage\":null,\"LastMaintainedScript\":7,\"Catalogs\":[{\"Id\":\"6f9619ff-8b86-d011-b42d-00cf4fc964ff\",\"ClientRowId\":10,\"ServerRowId\":12,\"ClientVersion\":3,\"ServerVersion\":4,\"Tables\":[{\"Id\":\"6f9619ff-8b86-d011-b42d-00cf4fc964fe\",\"Position\":2}]}]}";
            var response = JsonSerializer.Deserialize<PreflightBatchResponse>(json, JsonSerializerHelper.Options);
            Assert.AreEqual(PreflightBatchResponse.ResponseState.UpToDate, response.State);
            Assert.AreEqual(12L, response.Catalogs[0].ServerRowId);
            Assert.AreEqual(2, response.Catalogs[0].Tables[0].Position);
        }
    }
}
