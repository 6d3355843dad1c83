/*
 * Picks how CryptoService encrypts: AES or TripleDES with a derived key, or RSA.
 */
namespace SELDANOR.Security
{
    public enum CryptoServiceProviderEnum
    {
        AesCryptoServiceProvider,
        RSACryptoServiceProvider,
        TripleDES
    }
}
