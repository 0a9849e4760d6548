/*
 * Test class derived from BaseDbTest that declares no test methods of its own.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using Broker.Services;
using UnitTests;

namespace DocumentsTest.ElCopy
{
    [TestClass]
    public class TST72GTD : BaseDbTest
    {
    }
}
