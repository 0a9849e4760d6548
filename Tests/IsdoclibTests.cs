/*
 * Checks three Isdoc_lib helpers: CRC32 over a string, a StringBuilder and a slice of a stream;
 * the order index looked up by model name; and AssemblyLoader finding a plug-in type in an
 * assembly file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Isdoc_lib;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class IsdoclibTests
    {
        [TestMethod]
        public void Crc32GivesStandardCheckValueOnEveryInput()
        {
            // 3421780262 is the standard CRC-32 check value for "123456789", so all three
            // overloads must compute the same CRC variant.
            Assert.AreEqual(3421780262L, CRC32.CRC("123456789"));
            var sb = new StringBuilder("123456789");
            Assert.AreEqual(3421780262L, CRC32.CRC(ref sb));
            var stream = new MemoryStream(Encoding.ASCII.GetBytes("xx123456789"));
            stream.Position = 1;
            // The stream overload reads 9 bytes from offset 2, skipping "xx" whatever Position was
            // before, and puts Position back to 1 afterwards.
            Assert.AreEqual(3421780262L, CRC32.CRC(stream, 2, 9));
            Assert.AreEqual(1L, stream.Position);
        }

        [TestMethod]
        public void OrderIndexHelperOrdersModels()
        {
            Assert.AreEqual(0, OrderIndexHelper.GetOrderIndex("GTD2"));
            Assert.AreEqual(4, OrderIndexHelper.GetOrderIndex("MDP"));
            Assert.AreEqual(18, OrderIndexHelper.GetOrderIndex("StatementDocs1"));
            // The lookup is case-sensitive, and an unknown name throws KeyNotFoundException rather
            // than giving a default index.
            Assert.ThrowsException<KeyNotFoundException>(() => OrderIndexHelper.GetOrderIndex("mdp"));
        }

        [TestMethod]
        public void AssemblyLoaderFindsImplementation()
        {
            // The plug-in that the export/import master loads: 012's LibraryManager.
            var loader = new AssemblyLoader(null);
            string file = typeof(sdoc_lib.LibraryManager).Assembly.Location;
            Assert.IsInstanceOfType(loader.GetExtension<ISdocConnector>(file), typeof(sdoc_lib.LibraryManager));
            // When no type in the file implements the requested interface, the loader returns null
            // instead of throwing.
            Assert.IsNull(loader.GetExtension<IEnvProviderConnector>(file));
        }
    }
}
