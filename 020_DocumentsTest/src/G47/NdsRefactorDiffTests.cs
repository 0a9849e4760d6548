/*
 * Declares the test class shared by the partial files, deploys both document folders and provides
 * the mismatch logging helpers.
 */
using System.Collections.Generic;
using UnitTests;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DocumentsTest.G47
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\G47", @"TestDocuments\G47")]
    [DeploymentItem(@"TestDocuments\TST-100", @"TestDocuments\TST-100")]
    public partial class NdsRefactorDiffTests : BaseDbTest
    {
        /// <summary>
        /// Caps how many mismatch lines go into the final Assert.Fail message.
        /// </summary>
        private const int MaxMismatchReport = 200;

        private void Log(string message)
        {
            // Null-conditional, so nothing is written when TestContext is not set.
            TestContext?.WriteLine(message);
        }

        private void AddMismatch(List<string> mismatches, string message)
        {
            mismatches.Add(message);
            Log("MISMATCH: " + message);
        }
    }
}
