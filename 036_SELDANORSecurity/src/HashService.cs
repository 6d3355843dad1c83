/*
 * Hashes a stream; the result is the Base64 text of the digest.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SELDANOR.Security
{
    public class HashService
    {
        readonly HashServiceProviderEnum provider;

        public HashService(HashServiceProviderEnum provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Reads the stream from its current position to the end and returns the Base64 digest.
        /// </summary>
        public string Encrypt(Stream stream)
        {
            using (HashAlgorithm algorithm = SHA256.Create())
                return Convert.ToBase64String(algorithm.ComputeHash(stream));
        }
    }
}
