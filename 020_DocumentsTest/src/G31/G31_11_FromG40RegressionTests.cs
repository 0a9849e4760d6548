/*
 * Loads a stored Resolution 2 document and recalculates its graph 31 texts. It then checks that
 * the first goods item's graph 31 text takes its STZ part from g40.StringValueSTZ and does not
 * contain the g31.GoodsSTZ text. ResolveG31BugDocPath looks for the document in the deployed
 * TestDocuments folder first, then walks up from the run directory to the repository copy.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.IO;
using UnitTests;

namespace DocumentsTest.G31
{
    [TestClass]
    public class G31_11_FromG40RegressionTests : BaseDbTest
    {
        [TestMethod]
        public void Resolution2_RealDocument_G31StringValue_ShouldUse_G40_StringValueSTZ()
        {
            var docPath = ResolveG31BugDocPath();
            Assert.IsTrue(File.Exists(docPath), "Test document not found: " + docPath);

            var gtd = new GTD(null, null);
            gtd.LoadFromFile(docPath);

            Assert.AreEqual(2, gtd.Resolution, "Precondition failed: document must be Resolution2.");
            Assert.IsTrue(gtd.Goodys.Count > 0, "Precondition failed: document must contain at least one goods item.");
            var goody = gtd.Goodys[0];

            var g40Text = goody.g40?.StringValueSTZ ?? string.Empty;
            var g31LegacySTZ = goody.g31?.GoodsSTZ?.StringValue ?? string.Empty;
            // Both texts must be non-empty. An empty g40 text would satisfy Contains trivially,
            // and an empty legacy text would make IndexOf return 0 and fail the second check.
            Assert.IsFalse(string.IsNullOrWhiteSpace(g40Text), "Precondition failed: g40.StringValueSTZ is empty.");
            Assert.IsFalse(string.IsNullOrWhiteSpace(g31LegacySTZ), "Precondition failed: g31.GoodsSTZ.StringValue is empty.");

            gtd.RecalcG31StringsForResolution();
            var g31Text = ((SaveObject)goody.g31)?.StringValue ?? string.Empty;

            StringAssert.Contains(g31Text, g40Text, "Graph 31 should display STZ text from graph 40 in Resolution2.");
            Assert.IsTrue(
                g31Text.IndexOf(g31LegacySTZ, StringComparison.OrdinalIgnoreCase) < 0,
                "Graph 31 should not display legacy g31.GoodsSTZ text in Resolution2.");
        }

        private static string ResolveG31BugDocPath()
        {
            var deployedPath = Path.Combine(UnitTests.BaseTest.fDocPath, "g31_11_bug.xd3");
            if (File.Exists(deployedPath))
                return deployedPath;

            // Each parent directory is tried in turn up to the root, where Parent is null and the
            // loop ends.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null)
            {
                var repositoryPath = Path.Combine(dir.FullName, "SectorTS", "Addons", "TestDocuments", "g31_11_bug.xd3");
                if (File.Exists(repositoryPath))
                    return repositoryPath;

                dir = dir.Parent;
            }

            // Assert.Fail throws, so the empty return is never reached and only completes the
            // method's return paths.
            Assert.Fail("Cannot find g31_11_bug.xd3 in deployed TestDocuments or repository Addons/TestDocuments.");
            return string.Empty;
        }
    }
}
