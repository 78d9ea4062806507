/*
 * Turns a LicenseInfo and a sign into licence text and reads it back. The generator serializes the
 * fields, puts their SHA-256 hash in front, encrypts that with a fresh AES key, then encrypts the
 * AES key and IV with RSA OAEP under the public key. The text is the z-base-32 of the RSA block
 * followed by the AES output. The reader undoes each step with the private key, using the RSA key
 * size to find where the RSA block ends and the hash to check the payload.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Evnonex.License.Core
{
    /// <summary>
    /// Makes licence text that only the matching private key reads. The licence is encrypted with
    /// a new AES key, and that key with the RSA public key; the text is the z-base-32 of both.
    /// </summary>
    public class LicenseGenerator
    {
        private readonly string _publicKey;

        public LicenseGenerator(string publicKey)
        {
            _publicKey = publicKey;
        }

        /// <summary>
        /// The sign is stored in the licence whatever its length.
        /// </summary>
        public string CreateLicense(LicenseInfo licenseInfo, string sign)
        {
            byte[] payload;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // This order is the wire format that DecodeLicenseInfo reads in the same order:
                // one byte for the type, one for ProductId, eight for the ticks and one for the
                // bool.
                writer.Write((byte)licenseInfo.License);
                writer.Write(licenseInfo.ProductId);
                writer.Write(licenseInfo.ExpireDate.Ticks);
                writer.Write(licenseInfo.IsValid);
                // BinaryWriter puts the string's length before it, and a null sign is written as
                // an empty one.
                writer.Write(sign ?? "");
                writer.Flush();
                payload = stream.ToArray();
            }

            using (var rsa = new RSACryptoServiceProvider { PersistKeyInCsp = false })
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            using (var encryptor = aes.CreateEncryptor())
            {
                rsa.FromXmlString(_publicKey);
                // The 32-byte hash goes first so the reader can split it off at a fixed offset.
                byte[] plain = sha.ComputeHash(payload).Concat(payload).ToArray();
                // The RSA output is as long as the key, 256 bytes for a 2048-bit key, which tells
                // the reader where the AES body starts.
                byte[] key = rsa.Encrypt(aes.Key.Concat(aes.IV).ToArray(), true);
                byte[] body = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                // With an empty sign, the payload is 12 bytes and 44 with the hash. AES padding
                // makes it 48, and the RSA block brings it to 304, giving 487 characters.
                return new Base32ZEncoder().Encode(key.Concat(body).ToArray());
            }
        }
    }

    /// <summary>
    /// Reads the licence text that LicenseGenerator made with the matching public key.
    /// </summary>
    public class LicenseReader
    {
        private const int HashLength = 32;

        private readonly string _privateKey;

        public LicenseReader(string privateKey)
        {
            _privateKey = privateKey;
        }

        /// <summary>
        /// Throws LicenseException on text made for another key, and on garbled, empty or null
        /// text.
        /// </summary>
        public LicenseInfo DecodeLicenseInfo(string license)
        {
            if (string.IsNullOrEmpty(license))
                throw new InvalidLicenseException("The license is empty");
            try
            {
                byte[] data = new Base32ZEncoder().Decode(license.Trim());
                using (var rsa = new RSACryptoServiceProvider { PersistKeyInCsp = false })
                using (var aes = Aes.Create())
                using (var sha = SHA256.Create())
                {
                    rsa.FromXmlString(_privateKey);
                    int keyLength = rsa.KeySize / 8;
                    byte[] key = rsa.Decrypt(data.Take(keyLength).ToArray(), true);
                    // The decrypted block is the AES key followed by the IV. Splitting it at this
                    // instance's key length relies on the generator using the same AES key size.
                    aes.Key = key.Take(aes.Key.Length).ToArray();
                    aes.IV = key.Skip(aes.Key.Length).ToArray();
                    byte[] plain;
                    using (var decryptor = aes.CreateDecryptor())
                        plain = decryptor.TransformFinalBlock(data, keyLength, data.Length - keyLength);

                    byte[] payload = plain.Skip(HashLength).ToArray();
                    if (!sha.ComputeHash(payload).SequenceEqual(plain.Take(HashLength)))
                        throw new InvalidLicenseException("The license is corrupt");

                    using (var reader = new BinaryReader(new MemoryStream(payload)))
                    {
                        var type = (LicenseInfo.LicenseType)reader.ReadByte();
                        byte productId = reader.ReadByte();
                        var expireDate = new DateTime(reader.ReadInt64());
                        bool isValid = reader.ReadBoolean();
                        return new LicenseInfo(type, productId, expireDate, isValid);
                    }
                }
            }
            catch (LicenseException)
            {
                // The corrupt-hash check is already a licence error, so it passes on unwrapped.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else, such as a character outside the alphabet, a wrong key or bad
                // padding, becomes an InvalidLicenseException that keeps the cause inside.
                throw new InvalidLicenseException("The license could not be read", ex);
            }
        }
    }
}
