using System;
using System.IO;
using SELDANOR.Automation.Sql.PackageGenerators;
using SELDANOR.Automation.Sql.PackageInstallers;
using Xunit;

namespace SELDANOR.AutomationSql.Tests
{
    /// <summary>
    /// The part of the .dbp jobs that needs no SQL Server: packing the generator's work folder (dacpac at the root,
    /// DML scripts in DML/) and unpacking it on the installer side.
    /// </summary>
    public class DbpPackageTests : IDisposable
    {
        readonly string packageFolder = Path.Combine(Path.GetTempPath(), "dbp_test_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(packageFolder, true);
        }

        [Fact]
        public void PackedDbp_UnpacksWithDacPacAndDmlFolder()
        {
            var workFolder = Path.Combine(packageFolder, "work");
            Directory.CreateDirectory(Path.Combine(workFolder, DbpGenerator.DmlFolderRelativePath));
            File.WriteAllText(Path.Combine(workFolder, "Sales.dacpac"), "schema");
            File.WriteAllText(Path.Combine(workFolder, DbpGenerator.DmlFolderRelativePath, "0001_dbo.Customers.sql"), "INSERT INTO [dbo].[Customers] ([Id]) VALUES (1);");
            var packagePath = Path.Combine(packageFolder, "Sales.dbp");

            // A trailing separator on the folder used to turn the entry folder "DML" into "ML".
            DbpGenerator.CreatePackage(workFolder + Path.DirectorySeparatorChar, packagePath);
            var extracted = DbpPacInstaller.ExtractPackage(packagePath);

            try
            {
                Assert.Equal("schema", File.ReadAllText(Path.Combine(extracted, "Sales.dacpac")));
                Assert.True(File.Exists(Path.Combine(extracted, DbpGenerator.DmlFolderRelativePath, "0001_dbo.Customers.sql")));
                Assert.Equal(2, Directory.GetFiles(extracted, "*", SearchOption.AllDirectories).Length);
            }
            finally
            {
                Directory.Delete(extracted, true);
            }
        }
    }
}
