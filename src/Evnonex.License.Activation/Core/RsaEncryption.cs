using System.Security.Cryptography;

namespace Evnonex.License.Core
{
    /// <summary>
    /// The two halves of an RSA key, each as the framework's XML key text.
    /// </summary>
    public class RsaKeyPair
    {
        public string PublicKey { get; private set; }

        public string PrivateKey { get; private set; }

        public RsaKeyPair(string publicKey, string privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }
    }

    public static class RsaEncryption
    {
        public const int KeySize = 2048;

        /// <summary>
        /// Makes a new key pair on each call.
        /// </summary>
        public static RsaKeyPair CreateKeyPair()
        {
            using (var rsa = new RSACryptoServiceProvider(KeySize))
            {
                rsa.PersistKeyInCsp = false;
                return new RsaKeyPair(rsa.ToXmlString(false), rsa.ToXmlString(true));
            }
        }
    }
}
