/*
 * Test class deploying ELFunctions.dll and the TST-73 documents, but declaring no test methods of
 * its own.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;

namespace DocumentsTest.ElCopy
{
    [TestClass]
    [DeploymentItem(@"ELFunctions.dll")]
    [DeploymentItem(@"TestDocuments\TST-73", @"TestDocuments\TST-73")]
    public class TST73GTD : BaseDbTest
    {
    }
}
