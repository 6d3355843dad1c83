/*
 * Round-trips PGP sign-and-encrypt in a temporary folder. BouncyCastle generates an RSA key ring
 * pair protected by a passphrase, and the PGP class signs and encrypts a CSV file in place. The
 * test then unpacks the result packet by packet to check the content and verify the signature
 * against the same ring.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using SELDANOR.Security;
using Xunit;

namespace SELDANOR.SharedLibs.Tests
{
    public class PgpTests
    {
        [Fact]
        public void Export_file_is_signed_and_encrypted_in_place()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // A partner key pair as gpg would export it (public ring + secret ring, passphrase "pw").
                var rsa = new RsaKeyPairGenerator();
                rsa.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(0x10001), new SecureRandom(), 1024, 12));
                var rings = new PgpKeyRingGenerator(PgpSignature.PositiveCertification, new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, rsa.GenerateKeyPair(), DateTime.UtcNow),
                    "export@127.0.0.1", SymmetricKeyAlgorithmTag.Aes256, "pw".ToCharArray(), true, null, null, new SecureRandom());
                var publicPath = Path.Combine(folder, "pub.gpg");
                var secretPath = Path.Combine(folder, "sec.gpg");
                File.WriteAllBytes(publicPath, rings.GeneratePublicKeyRing().GetEncoded());
                var secretRing = rings.GenerateSecretKeyRing();
                File.WriteAllBytes(secretPath, secretRing.GetEncoded());
                var file = Path.Combine(folder, "export.csv");
                File.WriteAllText(file, "a;b\n1;2\n");
                // The key id is formatted as hex and parsed back, giving the same 64-bit value the
                // PGP class receives as its signing key id.
                var keyId = long.Parse(secretRing.GetSecretKey().KeyId.ToString("X"), System.Globalization.NumberStyles.HexNumber);

                // As 029 DataExporter calls it: the same path in and out.
                new PGP().SignAndEncryptFile(file, secretPath, keyId, "pw", publicPath, file);

                var encrypted = (PgpEncryptedDataList)new PgpObjectFactory(File.ReadAllBytes(file)).NextPgpObject();
                var data = encrypted.GetEncryptedDataObjects().Cast<PgpPublicKeyEncryptedData>().First();
                var secretKey = secretRing.GetSecretKey(data.KeyId).ExtractPrivateKey("pw".ToCharArray());
                // Packets are expected in this order: encrypted data, then compressed data holding
                // the one-pass signature list, the literal data and the closing signature list.
                var inner = new PgpObjectFactory(((PgpCompressedData)new PgpObjectFactory(data.GetDataStream(secretKey)).NextPgpObject()).GetDataStream());
                var onePass = ((PgpOnePassSignatureList)inner.NextPgpObject())[0];
                var literal = (PgpLiteralData)inner.NextPgpObject();
                var content = new MemoryStream();
                literal.GetInputStream().CopyTo(content);
                onePass.InitVerify(secretRing.GetPublicKey(onePass.KeyId));
                // The signature covers the literal bytes, so they are fed in whole before Verify.
                onePass.Update(content.ToArray());

                Assert.Equal("a;b\n1;2\n", Encoding.UTF8.GetString(content.ToArray()));
                Assert.True(onePass.Verify(((PgpSignatureList)inner.NextPgpObject())[0]));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
