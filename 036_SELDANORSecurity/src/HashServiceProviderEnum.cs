/*
 * Names the hash algorithm a HashService is built with; SHA256 is its only value.
 */
namespace SELDANOR.Security
{
    public enum HashServiceProviderEnum
    {
        SHA256
    }
}
