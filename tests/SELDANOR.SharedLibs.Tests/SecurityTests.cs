/*
 * Round-trip tests for CryptoService and HashService. Each test encrypts with one instance and
 * decrypts with a fresh instance built from the same provider and key, so no state is carried over
 * inside one object. The symmetric and default providers use one text key on both sides. RSA
 * encrypts with the public XML key and decrypts with the private one. The hash test reads a
 * temporary file through a stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SELDANOR.Security;
using Xunit;

namespace SELDANOR.SharedLibs.Tests
{
    public class SecurityTests
    {
        [Theory]
        [InlineData(CryptoServiceProviderEnum.AesCryptoServiceProvider)]   // 009 SecurityManager.Decode
        [InlineData(CryptoServiceProviderEnum.TripleDES)]                  // 010/014 password Decode
        public void Symmetric_providers_round_trip_with_the_profile_key(CryptoServiceProviderEnum provider)
        {
            // The input holds a non-ASCII character (the euro sign), so the round trip also checks
            // that the text-to-bytes conversion survives both directions.
            var encoded = new CryptoService(provider) { Key = "password_encode_key value" }.Encrypt("S3cr€t pass");

            // Checking inequality first rules out a provider that hands the input back unchanged,
            // which would pass the round trip trivially.
            Assert.NotEqual("S3cr€t pass", encoded);
            Assert.Equal("S3cr€t pass", new CryptoService(provider) { Key = "password_encode_key value" }.Decrypt(encoded));
        }

        [Fact]
        public void Default_provider_reads_what_a_cookie_was_encoded_with()
        {
            // 027 CookiesManager.Encode/Decode: new CryptoService { Key = key }
            var cookie = new CryptoService { Key = "k" }.Encrypt(Guid.Empty.ToString());

            Assert.Equal(Guid.Empty.ToString(), new CryptoService { Key = "k" }.Decrypt(cookie));
        }

        [Fact]
        public void Rsa_encrypts_with_the_public_key_and_decrypts_with_the_private_key()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                // ToXmlString(false) exports only the public parameters and ToXmlString(true) adds
                // the private ones; both come from the same 1024-bit key pair, so the second
                // instance can open what the first sealed.
                var encoded = new CryptoService(CryptoServiceProviderEnum.RSACryptoServiceProvider) { Key = rsa.ToXmlString(false) }.Encrypt("instance password");

                Assert.Equal("instance password", new CryptoService(CryptoServiceProviderEnum.RSACryptoServiceProvider) { Key = rsa.ToXmlString(true) }.Decrypt(encoded));
            }
        }

        [Fact]
        public void A_wrong_key_does_not_give_the_text_back()
        {
            var encoded = new CryptoService(CryptoServiceProviderEnum.TripleDES) { Key = "right" }.Encrypt("text");

            // ThrowsAny also accepts subclasses of CryptographicException, so the exact error type
            // raised for the wrong key does not matter.
            Assert.ThrowsAny<CryptographicException>(() => new CryptoService(CryptoServiceProviderEnum.TripleDES) { Key = "wrong" }.Decrypt(encoded));
        }

        [Fact]
        public void Package_file_hash_is_the_base64_sha256_of_its_content()
        {
            var path = Path.GetTempFileName();
            try
            {
                // WriteAllText writes UTF-8 without a byte order mark, so the file holds exactly
                // the three bytes of "abc" and the expected hash depends on that.
                File.WriteAllText(path, "abc");
                string hash;
                // As 009 PackageDownloader.GetFileHash reads it.
                using (FileStream fileStream = File.OpenRead(path))
                    hash = new HashService(HashServiceProviderEnum.SHA256).Encrypt(fileStream);

                Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", hash);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
