/*
 * OpenPGP signing and encryption of files (BouncyCastle), for exports handed to partners.
 */
using System;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Security;

namespace SELDANOR.Security
{
    public class PGP
    {
        /// <summary>
        /// Signs inputFile with the secret key privateKeyId (hex id as gpg lists it) of the secret key
        /// ring at privateKeyPath, unlocked by passPhrase, and encrypts it for the first encryption key
        /// of the public key ring at publicKeyPath (AES-256, zip-compressed, binary OpenPGP message).
        /// inputFile and outputFile may be the same file.
        /// </summary>
        public void SignAndEncryptFile(string inputFile, string privateKeyPath, long privateKeyId, string passPhrase, string publicKeyPath, string outputFile)
        {
            PgpPublicKey encryptionKey;
            using (var keyIn = File.OpenRead(publicKeyPath))
                encryptionKey = new PgpPublicKeyRingBundle(PgpUtilities.GetDecoderStream(keyIn)).GetKeyRings()
                    .SelectMany(ring => ring.GetPublicKeys()).FirstOrDefault(key => key.IsEncryptionKey);
            if (encryptionKey == null)
                throw new ArgumentException("No encryption key in " + publicKeyPath);

            PgpSecretKey secretKey;
            using (var keyIn = File.OpenRead(privateKeyPath))
                secretKey = new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(keyIn)).GetSecretKey(privateKeyId);
            if (secretKey == null)
                throw new ArgumentException(string.Format("Secret key {0:X} not found in {1}", privateKeyId, privateKeyPath));
            var privateKey = secretKey.ExtractPrivateKey((passPhrase ?? "").ToCharArray());

            var data = File.ReadAllBytes(inputFile);
            using (var output = new MemoryStream())
            {
                var encryptor = new PgpEncryptedDataGenerator(SymmetricKeyAlgorithmTag.Aes256, true, new SecureRandom());
                encryptor.AddMethod(encryptionKey);
                using (var encrypted = encryptor.Open(output, new byte[1 << 16]))
                using (var compressed = new PgpCompressedDataGenerator(CompressionAlgorithmTag.Zip).Open(encrypted))
                {
                    var signer = new PgpSignatureGenerator(secretKey.PublicKey.Algorithm, HashAlgorithmTag.Sha256);
                    signer.InitSign(PgpSignature.BinaryDocument, privateKey);
                    var userId = secretKey.PublicKey.GetUserIds().FirstOrDefault();
                    if (userId != null)
                    {
                        var subpackets = new PgpSignatureSubpacketGenerator();
                        subpackets.SetSignerUserId(false, userId);
                        signer.SetHashedSubpackets(subpackets.Generate());
                    }
                    signer.GenerateOnePassVersion(false).Encode(compressed);
                    using (var literal = new PgpLiteralDataGenerator().Open(compressed, PgpLiteralData.Binary, Path.GetFileName(inputFile), data.Length, DateTime.UtcNow))
                        literal.Write(data, 0, data.Length);
                    signer.Update(data);
                    signer.Generate().Encode(compressed);
                }
                File.WriteAllBytes(outputFile, output.ToArray());
            }
        }
    }
}
