/*
 * Checks the license code end to end without WPF. A trial license is generated, wrapped in Base32Z
 * text the way it is stored, and read back through a key document, and the test confirms that
 * type, product and expiry survive. Further tests show that a license read with another key, a
 * garbled license, an empty string or null all raise a LicenseException. They also show that
 * IsInvalidOrExpired depends on the license type as well as the date, and that a private key
 * document refuses other text. The last test shows that Base32Z decoding reverses encoding for
 * every length.
 */
using System;
using Evnonex.License.Core;
using Xunit;

namespace Evnonex.Tests
{
    /// <summary>
    /// Follows the steps of ProductLicenseValidator (which needs WPF for its strings):
    /// StoreTrialLicense, ReadTrialLicenseFallback and LoadLicense.
    /// </summary>
    public class LicenseTests
    {
        private const string Sign = "WiX Patch Creator - Trial";

        [Fact]
        public void StoredTrialReadsBackThroughItsKeyDocument()
        {
            var encoder = new Base32ZEncoder();
            // Trial of 21 days for product 7; the assert on ExpireDate expects DateTime.Today plus
            // the same 21 days after the round trip.
            LicenseInfo trial = LicenseInfo.CreateTrialLicenseInfo(21, 7);

            // StoreTrialLicense
            RsaKeyPair keyPair = RsaEncryption.CreateKeyPair();
            // The key document carries both keys and is kept as Base32Z text of its string bytes;
            // reading it back runs the same steps in reverse: Decode, GetString, CreateFromString.
            string keyDocument = encoder.Encode(StringByteConverter.GetBytes(new PublicKeyDocument(keyPair.PublicKey, keyPair.PrivateKey).ToString()));
            string license = new LicenseGenerator(keyPair.PublicKey).CreateLicense(trial, Sign);
            string registryLicense = encoder.Encode(StringByteConverter.GetBytes(license));

            // ReadTrialLicenseFallback
            PublicKeyDocument readDocument = PublicKeyDocument.CreateFromString(StringByteConverter.GetString(encoder.Decode(keyDocument)));
            string readLicense = StringByteConverter.GetString(encoder.Decode(registryLicense));
            // The license is written with PublicKey and read with the PrivateKey from the decoded
            // document, so both must come from the same CreateKeyPair call.
            LicenseInfo read = new LicenseReader(readDocument.PrivateKey).DecodeLicenseInfo(readLicense);

            Assert.Equal(LicenseInfo.LicenseType.Trial, read.License);
            Assert.Equal(7, read.ProductId);
            Assert.Equal(DateTime.Today.AddDays(21), read.ExpireDate);
            Assert.True(read.IsValid);
            Assert.False(read.IsInvalidOrExpired);
        }

        [Fact]
        public void LicenseForAnotherKeyOrGarbledThrows()
        {
            RsaKeyPair keyPair = RsaEncryption.CreateKeyPair();
            string license = new LicenseGenerator(keyPair.PublicKey).CreateLicense(LicenseInfo.CreateTrialLicenseInfo(21, 7), Sign);
            var reader = new LicenseReader(keyPair.PrivateKey);
            char[] garbled = license.ToCharArray();
            // Puts 'y' in the middle, or 'b' if the character already is 'y', so the garbled text
            // always differs from the license in exactly one place.
            garbled[garbled.Length / 2] = garbled[garbled.Length / 2] == 'y' ? 'b' : 'y';

            // LoadLicense reads with the product's key first and falls back on LicenseException.
            Assert.Throws<InvalidLicenseException>(() => new LicenseReader(RsaEncryption.CreateKeyPair().PrivateKey).DecodeLicenseInfo(license));
            // ThrowsAny accepts any LicenseException subtype, whereas the wrong-key case above
            // must be exactly InvalidLicenseException.
            Assert.ThrowsAny<LicenseException>(() => reader.DecodeLicenseInfo(new string(garbled)));
            Assert.ThrowsAny<LicenseException>(() => reader.DecodeLicenseInfo("not a license"));
            Assert.ThrowsAny<LicenseException>(() => reader.DecodeLicenseInfo(""));
            Assert.ThrowsAny<LicenseException>(() => reader.DecodeLicenseInfo(null));
        }

        [Fact]
        public void LongSignAndOtherLicenseTypesSurviveTheRoundTrip()
        {
            RsaKeyPair keyPair = RsaEncryption.CreateKeyPair();
            // Dated 400 days ago; Unlimited ignores the date (see the expiry test below), so this
            // checks that a past ExpireDate still comes back unchanged.
            var unlimited = new LicenseInfo(LicenseInfo.LicenseType.Unlimited, 7, DateTime.Today.AddDays(-400), true);

            // A 5000-character sign checks that a long sign does not disturb decoding of the
            // license data.
            string license = new LicenseGenerator(keyPair.PublicKey).CreateLicense(unlimited, new string('x', 5000));
            LicenseInfo read = new LicenseReader(keyPair.PrivateKey).DecodeLicenseInfo(license);

            Assert.Equal(LicenseInfo.LicenseType.Unlimited, read.License);
            Assert.Equal(unlimited.ExpireDate, read.ExpireDate);
        }

        [Fact]
        public void InvalidOrExpiredFollowsTypeValidityAndDate()
        {
            // -1 days puts the expiry at yesterday and counts as expired; 0 days expires today and
            // is still valid, so the expiry day itself is included.
            Assert.True(LicenseInfo.CreateTrialLicenseInfo(-1, 7).IsInvalidOrExpired);
            Assert.False(LicenseInfo.CreateTrialLicenseInfo(0, 7).IsInvalidOrExpired);
            Assert.True(LicenseInfo.CreateInvalidLicense().IsInvalidOrExpired);
            // With the same past date Unlimited stays valid while Timebomb is expired, so the date
            // matters only for some license types.
            Assert.False(new LicenseInfo(LicenseInfo.LicenseType.Unlimited, 7, DateTime.Today.AddDays(-1), true).IsInvalidOrExpired);
            Assert.True(new LicenseInfo(LicenseInfo.LicenseType.Timebomb, 7, DateTime.Today.AddDays(-1), true).IsInvalidOrExpired);
        }

        [Fact]
        public void KeyDocumentsRejectOtherText()
        {
            RsaKeyPair keyPair = RsaEncryption.CreateKeyPair();
            string publicDocument = new PublicKeyDocument(keyPair.PublicKey, keyPair.PrivateKey).ToString();

            Assert.Equal(keyPair.PrivateKey, PrivateKeyDocument.CreateFromString(new PrivateKeyDocument(keyPair.PrivateKey).ToString()).PrivateKey);
            // A public key document is refused as a private key document even though it holds the
            // private key.
            Assert.ThrowsAny<Exception>(() => PrivateKeyDocument.CreateFromString(publicDocument));
            Assert.ThrowsAny<Exception>(() => PrivateKeyDocument.CreateFromString("no document"));
        }

        [Fact]
        public void Base32ZRoundTripsEveryLength()
        {
            var encoder = new Base32ZEncoder();
            var random = new Random(1);
            // Lengths 0 to 39 include empty input and every remainder of length modulo 5, the byte
            // count that fills whole 5-bit groups; the fixed seed makes the data repeatable.
            for (int length = 0; length < 40; length++)
            {
                var data = new byte[length];
                random.NextBytes(data);
                Assert.Equal(data, encoder.Decode(encoder.Encode(data)));
            }
            // Five bytes are 40 bits, exactly eight 5-bit characters, so this vector has no
            // partial last character.
            Assert.Equal("ybndrfg8", encoder.Encode(new byte[] { 0x00, 0x44, 0x32, 0x14, 0xC7 }));
        }
    }
}
