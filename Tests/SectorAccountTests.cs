/*
 * Tests the Sector.Account licence client against a local HTTP server from SenderTests.Serve. The
 * cases are a clock check against the server time, a refresh the server refuses, a refresh whose
 * ticket is signed with a foreign certificate, and the hashes of a hardware description. UseServer
 * points the static client URIs at that server and installs a fixed hardware description through
 * reflection. NewKey builds Key objects without their constructors, so no WMI is needed. Tickets
 * are kept under HKCU\Software\Sector\Utils\Tickets as values named by key id plus _v2;
 * TicketStored reads them and the signature test removes its own.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sector.Account;
using Sector.Account.Clients;
using Sector.Account.Enums;
using Sector.Account.Helpers;

namespace Tests
{
    [TestClass]
    public class SectorAccountTests
    {
        // A self-signed certificate (1024-bit RSA, not the vendor's key).
        private const string OtherCertificate = "MIICFjCCAX+gAwIBAgIUOk7zg5308MBpDPoOGQkBv/bVEN8wDQYJKoZIhvcNAQELBQAwHTEbMBkGA1UEAwwSVGVzdCB0aWNrZXQgaXNzdWVyMB4XDTI2MTIxMzEwNTUwMFoXDTM2MTIxMDEwNTUwMFowHTEbMBkGA1UEAwwSVGVzdCB0aWNrZXQgaXNzdWVyMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCxCnxsu0ca6wWhaCLrjopdZN1XAjbFZeWcbq+3gpDe+Zo/mBW17CrdW3CtLyw6WW2kPn/2RtLJqyD/7Q4bnpV3bBvWZEEGPtCnoh3JBnbbquYxp5ehekK0KY5ihg7n4Fz3ZdsTrBUbJYdAFy88jHJCYxfSXZHTb3qEAey5dWM4ewIDAQABo1MwUTAdBgNVHQ4EFgQUbQytdrn7lmhPHoM5gRwg5Z6A9t4wHwYDVR0jBBgwFoAUbQytdrn7lmhPHoM5gRwg5Z6A9t4wDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQBBDWU4hOdXRHiTkZpRRoLYlyzgz6hyowGqQacLJl4Wa8hAsgG4ni23LcgnP5Q+1hBBcG++gIExPA/qPb/j5AZZHDEdOhJiy6QNLjM/AhMN3mJaXp8JuzaDXM8vMASsYTwxjEfk5pyKIkLovA/6gfeRL5o8AUFkx4gErXgDzIPDDg==";

        [TestMethod]
        public void TimeCheckAgainstLicenceServer()
        {
            var offset = TimeSpan.Zero;
            bool echo = true;
            // When echo is set, a ping is answered with the part of its path after /api/ping/ (10
            // characters). Any other path gets the current time shifted by offset. The lambda
            // reads echo and offset at request time, so the changes below take effect between
            // checks.
            string url = SenderTests.Serve(5, (path, auth, body) =>
                path.StartsWith("/api/ping/") ? JsonConvert.SerializeObject(echo ? path.Substring(10) : Guid.NewGuid().ToString())
                : JsonConvert.SerializeObject(DateTimeOffset.UtcNow + offset));
            UseServer(url);

            Assert.AreEqual(LicResponseStatus.Success, Uitls.CheckTimeConsistency(60));
            offset = TimeSpan.FromMinutes(-5);
            // With the server clock five minutes behind, the check against the limit of 60 reports
            // Fail.
            Assert.AreEqual(LicResponseStatus.Fail, Uitls.CheckTimeConsistency(60));
            echo = false;
            // When the ping no longer gets back what it sent, the result is Unavaliable rather
            // than Fail.
            Assert.AreEqual(LicResponseStatus.Unavaliable, Uitls.CheckTimeConsistency(60));
        }

        [TestMethod]
        public void RefusingLicenceServerFailsRefresh()
        {
            string query = null;
            // Two answers are served: one for the ping, then one for the refresh, whose body is
            // kept for the checks below.
            string url = SenderTests.Serve(2, (path, auth, body) =>
            {
                if (path.StartsWith("/api/ping/"))
                    return JsonConvert.SerializeObject(path.Substring(10));
                query = body;
                // The response envelope names its class and carries the payload as a JSON string;
                // ResultCode 1 with an ErrorMessage is a refusal.
                return JsonConvert.SerializeObject(new { ClassName = "AccountResponse", Message = "{\"ResultCode\":1,\"ErrorMessage\":\"Лицензия не найдена\"}" });
            });
            UseServer(url);
            Key key = NewKey(4000000039, WorkplaceType.Virtual);

            // Refresh surfaces the server's ErrorMessage as an exception of exactly type
            // Exception.
            var ex = Assert.ThrowsException<Exception>(() => key.Refresh());
            Assert.AreEqual("Лицензия не найдена", ex.Message);
            Assert.AreEqual("RefreshRequest", (string)JObject.Parse(query)["ClassName"]);
            // The request is an envelope too: its Message is a JSON string that has to be parsed a
            // second time to reach KeyId.
            Assert.AreEqual(4000000039u, (uint)JObject.Parse((string)JObject.Parse(query)["Message"])["KeyId"]);
            // A refused refresh leaves no ticket in the registry.
            Assert.IsFalse(TicketStored(4000000039));
        }

        [TestMethod]
        public void TicketWithForeignSignatureIsRejected()
        {
            string ticket = SignedTicket();
            string url = SenderTests.Serve(2, (path, auth, body) =>
                path.StartsWith("/api/ping/") ? JsonConvert.SerializeObject(path.Substring(10))
                : JsonConvert.SerializeObject(new { ClassName = "AccountResponse", Message = JsonConvert.SerializeObject(new { ResultCode = 0, Ticket = Encoding.UTF8.GetBytes(ticket) }) }));
            UseServer(url);
            Key key = NewKey(4000000040, WorkplaceType.Virtual);
            try
            {
                key.Refresh();
                // Refresh stores the ticket as received; only Connect rejects it, with
                // SecurityException.
                Assert.IsTrue(TicketStored(4000000040));
                Assert.ThrowsException<SecurityException>(() => key.Connect());
            }
            finally
            {
                // DeleteValue with false ignores a missing value, so cleanup works even if Refresh
                // failed before storing anything.
                using (var reg = Registry.CurrentUser.CreateSubKey(@"Software\Sector\Utils\Tickets"))
                    reg.DeleteValue("4000000040_v2", false);
            }
        }

        [TestMethod]
        public void HardwareHashes()
        {
            // The station id is the SHA1 of the joined fields, the virtual key id their CRC32.
            var hardware = HardwareInfo.Load("{\"Processor\":{\"Name\":\"123\"},\"Bios\":{\"Caption\":\"456\"},\"LogicalDisk\":{},\"BaseBoard\":{\"Product\":\"789\"},\"System\":{}}");
            Assert.AreEqual(3421780262u, (uint)hardware.GetHashCode());
            // GetStationId reads the installed hardware description, so it has to be set first.
            SetLocalHardware(hardware);
            Assert.AreEqual("f7c3bc1d808e04732adf679965ccc34ca7ae3441", HardwareInfo.GetStationId());
        }

        internal static void UseServer(string url)
        {
            // Both client URIs point at the local server, with no proxy set.
            SectorClientBase.SetProxy(null);
            SectorClientBase.SetUris(url, url);
            // No WMI here: the requests carry a fixed hardware description.
            SetLocalHardware(HardwareInfo.Load("{\"Processor\":{\"Name\":\"cpu\"},\"Bios\":{},\"LogicalDisk\":{},\"BaseBoard\":{},\"System\":{}}"));
        }

        private static void SetLocalHardware(HardwareInfo hardware)
        {
            // Writes the private static CurrentHardware field directly; the value stays in place
            // for later tests in the same process.
            typeof(HardwareInfo).GetField("CurrentHardware", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, hardware);
        }

        /// <summary>
        /// A key as Key.GetAll makes it; GetAll itself needs WMI and the strong-name evidence, absent here.
        /// </summary>
        internal static Key NewKey(uint id, WorkplaceType type)
        {
            // GetUninitializedObject runs no constructor or field initializer, so only the three
            // members set here have values.
            var key = (Key)FormatterServices.GetUninitializedObject(typeof(Key));
            key.KeyId = id;
            key.WorkplaceType = type;
            key.Workplace = string.Empty;
            return key;
        }

        private static bool TicketStored(uint id)
        {
            // CreateSubKey opens the key or creates it, so the lookup works before any ticket was
            // ever stored.
            using (var reg = Registry.CurrentUser.CreateSubKey(@"Software\Sector\Utils\Tickets"))
                return reg.GetValue(id + "_v2") != null;
        }

        /// <summary>
        /// A version 1 ticket whose signature value and digest were not made by any key, carrying a certificate.
        /// </summary>
        private static string SignedTicket()
        {
            // 128 bytes is the signature length for a 1024-bit RSA key such as the one in
            // OtherCertificate.
            string zeros = Convert.ToBase64String(new byte[128]);
            // The ticket's keyId matches the key built in the test, created is the current UTC
            // time in round-trip format, and lifeTime is 30; the enveloped RSA-SHA1 signature
            // carries OtherCertificate in KeyInfo.
            return "<TransferDocument version=\"1\"><Ticket id=\"" + Guid.NewGuid() + "\" created=\"" + DateTimeOffset.UtcNow.ToString("o") + "\" lifeTime=\"30\"><Key keyId=\"4000000040\"><WorkplaceType>2</WorkplaceType></Key></Ticket>"
                + "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />"
                + "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\" /><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\" /></Transforms>"
                + "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\" /><DigestValue>" + Convert.ToBase64String(new byte[20]) + "</DigestValue></Reference></SignedInfo>"
                + "<SignatureValue>" + zeros + "</SignatureValue><KeyInfo><X509Data><X509Certificate>" + OtherCertificate + "</X509Certificate></X509Data></KeyInfo></Signature></TransferDocument>";
        }
    }
}
