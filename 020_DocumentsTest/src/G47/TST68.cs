/*
 * Declares the TST68 test class on the database test base; it contains no test methods.
 */
using System.Xml.XPath;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;
using BrokerDataClasses;
using Manifests;
using Core;
using Sector.Core;

namespace DocumentsTest.G47
{
    [TestClass]
    public class TST68 : BaseDbTest
    {

    }
}
