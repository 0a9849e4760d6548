/*
 * Checks TnvedProvider's auth hash against a fixed XOR signer, and its reading of sessionStatus
 * from a local HTTP server.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TnvedWebProvider;

namespace Tests
{
    [TestClass]
    public class TnvedWebProviderTests
    {
        /// <summary>
        /// Signs the data in place by XORing every byte with 0x5A, which makes the expected MD5
        /// reproducible.
        /// </summary>
        private class XorCrypt : IHaspCrypt
        {
            public void Crypt(byte[] data)
            {
                for (int i = 0; i < data.Length; i++)
                    data[i] ^= 0x5A;
            }
        }

        [TestMethod]
        public void AuthValueIsMd5OfSignedKeyAndToken()
        {
            // MD5(Base64("k1" XOR 0x5A) + "t1")
            Assert.AreEqual("46c7314c0c0537af83cd59df5810ded8", new TnvedProvider().GetAuthValue("k1", "t1", new XorCrypt()));
        }

        [TestMethod]
        public void SessionStatusReadsItsThreeValues()
        {
            var sent = new List<string>();
            var answers = new Queue<string>(new[] { "0", "1", "2" });
            string url = SenderTests.Serve(3, (path, auth, body) =>
            {
                sent.Add(body);
                // Each request gets the next queued status, so the three calls read 0, 1 and 2 in
                // turn.
                return "{\"sessionStatus\":" + answers.Dequeue() + "}";
            });
            var provider = new TnvedProvider();
            Assert.AreEqual(0, provider.GetSessionStatus(url + "status", "sid-1", null));
            Assert.AreEqual(1, provider.GetSessionStatus(url + "status", "sid-1", null));
            Assert.AreEqual(2, provider.GetSessionStatus(url + "status", "sid-1", null));
            // The session id goes in the request body as activateSidLink=<id>.
            Assert.AreEqual("activateSidLink=sid-1", sent[0]);
        }
    }
}
