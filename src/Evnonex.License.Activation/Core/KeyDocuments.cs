using System.Xml.Linq;

namespace Evnonex.License.Core
{
    /// <summary>
    /// Both halves of a key pair as one text document.
    /// </summary>
    public class PublicKeyDocument
    {
        private const string RootName = "EvnonexPublicKeyDocument";

        public string PublicKey { get; private set; }

        public string PrivateKey { get; private set; }

        public PublicKeyDocument(string publicKey, string privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }

        /// <summary>
        /// Reads the text that ToString wrote; any other text throws.
        /// </summary>
        public static PublicKeyDocument CreateFromString(string text)
        {
            XElement root = KeyDocument.Parse(text, RootName);
            return new PublicKeyDocument(KeyDocument.Value(root, "PublicKey"), KeyDocument.Value(root, "PrivateKey"));
        }

        public override string ToString()
        {
            return new XElement(RootName, new XElement("PublicKey", PublicKey), new XElement("PrivateKey", PrivateKey)).ToString();
        }
    }

    /// <summary>
    /// The private half of a key pair as a text document: what a product ships to read its
    /// licences.
    /// </summary>
    public class PrivateKeyDocument
    {
        private const string RootName = "EvnonexPrivateKeyDocument";

        public string PrivateKey { get; private set; }

        public PrivateKeyDocument(string privateKey)
        {
            PrivateKey = privateKey;
        }

        /// <summary>
        /// Reads the text that ToString wrote; any other text throws.
        /// </summary>
        public static PrivateKeyDocument CreateFromString(string text)
        {
            return new PrivateKeyDocument(KeyDocument.Value(KeyDocument.Parse(text, RootName), "PrivateKey"));
        }

        public override string ToString()
        {
            return new XElement(RootName, new XElement("PrivateKey", PrivateKey)).ToString();
        }
    }

    internal static class KeyDocument
    {
        internal static XElement Parse(string text, string rootName)
        {
            XElement root = XElement.Parse(text);
            if (root.Name != rootName)
                throw new LicenseException("Not a " + rootName);
            return root;
        }

        internal static string Value(XElement root, string name)
        {
            XElement element = root.Element(name);
            if (element == null || string.IsNullOrEmpty(element.Value))
                throw new LicenseException(root.Name + " has no " + name);
            return element.Value;
        }
    }
}
