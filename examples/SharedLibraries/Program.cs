// Example of the shared libraries: encrypts a password as the deploy data layers do (036), hashes a
// file as the package downloader does, builds the SQL Server connection string of a ConnectionData
// (034) and, with "redis", caches it in Redis on 127.0.0.1:6379 through RedisCache (005).
// Usage: SharedLibraries.exe <file to hash> [redis]
using System;
using System.IO;
using SELDANOR.Caching.Caches;
using SELDANOR.Data;
using SELDANOR.Security;

class Program
{
    static int Main(string[] args)
    {
        var crypto = new CryptoService(CryptoServiceProviderEnum.TripleDES) { Key = "password_encode_key" };
        var encoded = crypto.Encrypt("sa-password");
        Console.WriteLine("TripleDES: {0} -> {1}", encoded, crypto.Decrypt(encoded));

        using (var file = File.OpenRead(args.Length > 0 ? args[0] : typeof(Program).Assembly.Location))
            Console.WriteLine("SHA256: {0}", new HashService(HashServiceProviderEnum.SHA256).Encrypt(file));

        var data = new ConnectionData("127.0.0.1", "Admin", "sa", "sa-password");
        Console.WriteLine("Connection string: {0}", data.GenerateConnectionString());

        if (args.Length > 1 && args[1] == "redis")
        {
            var cache = new RedisCache();
            cache.Initialize();
            cache.Set("example:connection", data, TimeSpan.FromMinutes(1));
            var cached = (ConnectionData)cache.Get("example:connection");
            Console.WriteLine("From Redis: {0}/{1}, exists {2}", cached.Instance, cached.Database, cache.Exists("example:connection"));
            cache.Remove("example:connection");
        }
        return 0;
    }
}
