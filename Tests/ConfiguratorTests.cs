/*
 * Checks that ELFLK.GetFunctionsFromAssemblies, given assembly file paths, returns only the
 * classes marked [ELFunction], each with the value of its static ID and the bare file name.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class ConfiguratorTests
    {
        /// <summary>
        /// Marked, so it must be listed, with ID G41.
        /// </summary>
        [ELFunction]
        public static class MarkedFunction
        {
            public static ELFunctionsID ID
            {
                get { return ELFunctionsID.G41; }
            }
        }

        /// <summary>
        /// Has the same static ID property but no attribute, so it must not be listed.
        /// </summary>
        public static class UnmarkedFunction
        {
            public static ELFunctionsID ID
            {
                get { return ELFunctionsID.G42G22; }
            }
        }

        // FLKEditDBWindow lists the [ELFunction] classes of the chosen assembly files.
        [TestMethod]
        public void FunctionsFromAssembliesAreTheMarkedClasses()
        {
            // The test assembly itself is the scanned file, so the two nested classes above are in
            // it.
            string file = typeof(ConfiguratorTests).Assembly.Location;
            BindingList<string> files = new BindingList<string> { file };
            BindingList<ELFunction> functions = new ELFLK().GetFunctionsFromAssemblies(files);
            ELFunction function = functions.Single(f => f.TypeName == typeof(MarkedFunction).FullName);
            // The ID is read from the static property and stored as an int.
            Assert.AreEqual((int)ELFunctionsID.G41, function.ID);
            Assert.AreEqual(Path.GetFileName(file), function.FileName);
            Assert.IsFalse(functions.Any(f => f.TypeName == typeof(UnmarkedFunction).FullName));
        }
    }
}
