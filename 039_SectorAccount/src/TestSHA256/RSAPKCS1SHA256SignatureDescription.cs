/*
 * Describes RSA PKCS#1 signatures with SHA-256 and registers that description under the
 * xmldsig-more URI in CryptoConfig, so SignedXml can resolve that signature method and verify
 * signatures made with it.
 */
using System.Security.Cryptography;

namespace TestSHA256
{
    /// <summary>
    /// Описание подписи RSA-SHA256 (xmldsig-more#rsa-sha256) для проверки подписи тикета в SignedXml.
    /// </summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public const string SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        public RSAPKCS1SHA256SignatureDescription()
        {
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        /// <summary>
        /// Must be called before such signatures are checked. The CryptoConfig mapping is static,
        /// so one call serves the whole process.
        /// </summary>
        public static void Register()
        {
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), SignatureMethod);
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            var deformatter = new RSAPKCS1SignatureDeformatter(key);
            // Sets the deformatter's hash to SHA256 so it matches the DigestAlgorithm set in the
            // constructor.
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter;
        }
    }
}
