/*
 * Verifies a ticket's XML signature and ties the signing certificate to this assembly's strong
 * name. CheckCert reads the certificate embedded in the XML and checks the signature against it.
 * It then compares the certificate's RSA modulus with one derived from the assembly's strong-name
 * public key, throwing SecurityException if either check fails. The constructor's XML string is
 * the only state; it is parsed once with LINQ to XML and once as an XmlDocument.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// Информация о подписи тикета
    /// </summary>
    internal class SignInfo
    {
        #region .ctor

        internal SignInfo(string xmlData)
        {
            XmlData = xmlData;
        }
        #endregion

        private string XmlData;

        /// <summary>
        /// Метод проверки тикета
        /// </summary>
        internal void CheckCert()
        {
            var cert = CreateCert(XmlData);

            var doc = LoadDocument(XmlData);

            if (!ValidateDocument(doc, cert))
            {
                throw new SecurityException("Unauthorized execution detected, ticket incorrect.");
            }

            // ToXmlString(false) exports only the public parameters, and its Modulus is base64, so
            // both sides are compared as base64 strings; an assembly without a strong name yields
            // null and fails the comparison.
            var modulusCert = LoadModulus(cert.PublicKey.Key.ToXmlString(false));
            var modulusAssembly = GetModulus();

            if (modulusCert != modulusAssembly)
            {
                throw new SecurityException("Unauthorized execution detected, ticket incorrect.");
            }
        }

        private X509Certificate2 CreateCert(string xml)
        {
            byte[] rawData;

            var root = XDocument.Parse(xml);

            // Single throws unless there is exactly one X509Certificate element; the match is on
            // local name, whatever the namespace.
            var element = root.Descendants().Single(e => e.Name.LocalName == "X509Certificate");

            rawData = Convert.FromBase64String(element.Value);
            return new X509Certificate2(rawData);
        }

        private bool ValidateDocument(XmlDocument doc, X509Certificate2 cert)
        {
            var signedXml = new System.Security.Cryptography.Xml.SignedXml(doc);

            var fileNodes = doc.GetElementsByTagName("Signature");

            // Only the first Signature element in the document is loaded and checked.
            signedXml.LoadXml((XmlElement)fileNodes[0]);

            // Passing true checks the signature with the certificate's key alone and does not
            // validate the certificate chain.
            return signedXml.CheckSignature(cert, true);
        }

        private XmlDocument LoadDocument(string xml)
        {
            // Whitespace is preserved so the canonicalized content matches the bytes that were
            // signed.
            var doc = new XmlDocument
            {
                PreserveWhitespace = true
            };

            doc.LoadXml(xml);
            return doc;
        }

        private string LoadModulus(string xml)
        {
            var doc = XDocument.Parse(xml);
            string modulus = (string)doc.Descendants("Modulus").FirstOrDefault();
            return modulus;
        }

        private string GetModulus()
        {
            var evidence = Assembly.GetAssembly(GetType()).Evidence.GetHostEvidence<System.Security.Policy.StrongName>();

            if (evidence != null)
            {
                var pk = evidence.PublicKey.ToString();

                // The last 512 hex characters are the final 256 bytes of the key blob, which is
                // the modulus of a 2048-bit key. Reversing them turns the blob's little-endian
                // order into the big-endian order of the XML Modulus. A shorter key string makes
                // Substring throw.
                pk = pk.Substring(pk.Length - 512, 512);

                var NumberChars = pk.Length;
                byte[] bytes = new byte[NumberChars / 2];

                for (int i = 0; i < NumberChars; i += 2)
                {
                    bytes[i / 2] = Convert.ToByte(pk.Substring(i, 2), 16);
                }

                Array.Reverse(bytes);

                return Convert.ToBase64String(bytes);
            }

            return null;
        }
    }
}
