/*
 * Encrypts and decrypts text as Base64 with AES, TripleDES (key derived from the Key text) or RSA
 * (Key is an RSA key in the XML form of RSA.ToXmlString: the public key encrypts, the private key decrypts).
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SELDANOR.Security
{
    public class CryptoService
    {
        // Fixed salt: the same Key always derives the same symmetric key, so stored values stay readable.
        static readonly byte[] salt = Encoding.UTF8.GetBytes("SELDANOR.Security.CryptoService");

        readonly CryptoServiceProviderEnum provider;

        public CryptoService() : this(CryptoServiceProviderEnum.AesCryptoServiceProvider)
        {
        }

        public CryptoService(CryptoServiceProviderEnum provider)
        {
            this.provider = provider;
        }

        public string Key { get; set; }

        /// <summary>
        /// UTF-8 text in, Base64 out; symmetric output is the random IV followed by the cipher text.
        /// </summary>
        public string Encrypt(string text)
        {
            var data = Encoding.UTF8.GetBytes(text);
            if (provider == CryptoServiceProviderEnum.RSACryptoServiceProvider)
            {
                using (var rsa = CreateRsa())
                    return Convert.ToBase64String(rsa.Encrypt(data, true));
            }
            using (var algorithm = CreateSymmetric())
            {
                algorithm.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(algorithm.IV, 0, algorithm.IV.Length);
                    using (var crypto = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                        crypto.Write(data, 0, data.Length);
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt; a wrong key or altered text throws CryptographicException.
        /// </summary>
        public string Decrypt(string text)
        {
            var data = Convert.FromBase64String(text);
            if (provider == CryptoServiceProviderEnum.RSACryptoServiceProvider)
            {
                using (var rsa = CreateRsa())
                    return Encoding.UTF8.GetString(rsa.Decrypt(data, true));
            }
            using (var algorithm = CreateSymmetric())
            {
                var iv = new byte[algorithm.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                algorithm.IV = iv;
                using (var decryptor = algorithm.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }

        SymmetricAlgorithm CreateSymmetric()
        {
            if (string.IsNullOrEmpty(Key))
                throw new CryptographicException("No key set.");
            SymmetricAlgorithm algorithm = provider == CryptoServiceProviderEnum.TripleDES ? (SymmetricAlgorithm)TripleDES.Create() : Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(Key, salt, 1000))
                algorithm.Key = derive.GetBytes(algorithm.KeySize / 8);
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.PKCS7;
            return algorithm;
        }

        RSACryptoServiceProvider CreateRsa()
        {
            if (string.IsNullOrEmpty(Key))
                throw new CryptographicException("No key set.");
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(Key);
            return rsa;
        }
    }
}
