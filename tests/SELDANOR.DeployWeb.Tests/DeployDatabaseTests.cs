/*
 * Runs the Deploy web managers against a live MariaDB database described by DeployDb. Each test
 * seeds rows, either directly through an AdminEntities context or through a manager, then reads
 * them back through a manager and checks the domain objects it returns. The tests share only the
 * database and the static connection data, and each builds its own managers. This file deletes
 * none of the rows it writes, so names and hosts carry a Unique() suffix to keep runs apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL;
using SELDANOR.Deploy.Web.DAL;
using Xunit;
using Environment = SELDANOR.Deploy.Web.DomainModel.Environment;
using Stage = SELDANOR.Deploy.Web.DomainModel.Stage;

namespace SELDANOR.DeployWeb.Tests
{
    // Managers against the Deploy DB: MariaDB on 127.0.0.1 (tests/servers/mariadb.sh) with 014's embedded WebAdminModel.
    public class DeployDatabaseTests
    {
        /// <summary>
        /// Arguments are instance, database, user and password. Managers take this object as it is,
        /// and Context() turns it into a connection string.
        /// </summary>
        private static readonly ConnectionData DeployDb = new ConnectionData("127.0.0.1", "seldanor_admin", "seldanor", "seldanor");

        /// <summary>
        /// Takes the first 8 of the 32 hex digits that the "N" format gives, with no hyphens (for
        /// example "3f2a9c1b"). This is short but enough to keep rows from separate runs distinct.
        /// </summary>
        private static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Returns a fresh context on each call. Callers wrap it in using so its connection is
        /// closed before the manager under test opens its own.
        /// </summary>
        private static AdminEntities Context() { return new AdminEntities(BaseManager.GenerateConnectionString(DeployDb)); }

        [Fact]
        public void Environment_KeepsItsAdminAndLogDatabases_AcrossAnInstanceChange()
        {
            // The stage row is inserted first so the environment saved below can refer to it
            // through stageId.
            var stageId = Guid.NewGuid();
            using (var context = Context())
            {
                context.Stages.Add(new SELDANOR.Deploy.Web.DAL.Stage { Id = stageId, Name = "Test", Order = 1 });
                context.SaveChanges();
            }

            var manager = new EnvironmentsManager(DeployDb);
            var environment = new Environment
            {
                Name = "env " + Unique(),
                Stage = new Stage { Id = stageId, Branch = "main" },
                AdminDatabase = new ConnectionData("sql-a-" + Unique(), "Admin", "sa", "pw"),
                LogDatabase = new ConnectionData("sql-b-" + Unique(), "Logs", "sa", "pw")
            };
            // SaveEnvironment returns the id used for every later lookup. The same object is saved
            // a second time below, after only its admin database has changed.
            var id = manager.SaveEnvironment(environment);

            var saved = manager.GetEnvironment(id);
            Assert.Equal("Admin", saved.AdminDatabase.Database);
            Assert.Equal("Logs", saved.LogDatabase.Database);
            // Both instance hosts are unique, so this only matches if the log database came back
            // from its own instance and not the admin one.
            Assert.Equal(environment.LogDatabase.Instance, saved.LogDatabase.Instance);

            // Only the host changes; the database name stays "Admin". The assertion after the
            // second save compares the host read back.
            environment.AdminDatabase = new ConnectionData("sql-c-" + Unique(), "Admin", "sa", "pw");
            manager.SaveEnvironment(environment);

            Assert.Equal(environment.AdminDatabase.Instance, manager.GetEnvironment(id).AdminDatabase.Instance);
        }

        [Fact]
        public void CompanyDatabases_OfAnApplication_AndTheirAutomaticUpdate()
        {
            // componentId exists only in the dictionary passed to GetCompanyDatabases, where it
            // maps to applicationId. The other ids belong to the seeded rows.
            Guid applicationId = Guid.NewGuid(), componentId = Guid.NewGuid(), companyId = Guid.NewGuid(), databaseId = Guid.NewGuid();
            var databaseName = "db_" + Unique();
            using (var context = Context())
            {
                // Companies point at Users/Domains, which the Deploy web model does not map.
                context.Database.Connection.Open();
                // SET FOREIGN_KEY_CHECKS applies to one session. The connection was opened
                // explicitly just above, so it stays open for this context, and SaveChanges runs
                // in the same session with the checks off.
                context.Database.ExecuteSqlCommand("SET FOREIGN_KEY_CHECKS = 0");
                // AutomaticUpdate starts false so the later switch to true can be seen.
                context.Companies.Add(new Company { Id = companyId, Name = "ACME", DateCreated = DateTime.Now, AutomaticUpdate = false });
                // This link row ties the company to applicationId, which is the id
                // GetCompanyDatabases is queried with.
                context.CompanyApplications.Add(new CompanyApplication { Id = Guid.NewGuid(), CompanyId = companyId, ApplicationId = applicationId });
                var instance = new Instance { Id = Guid.NewGuid(), Name = "sql-" + Unique(), Username = "sa", Password = "pw" };
                context.Instances.Add(instance);
                // The entity class is named CompanyDatabas. Its CompanyApplicationId comes from
                // Local, which holds the one link row added but not yet saved; Single throws if
                // there are more.
                context.CompanyDatabases.Add(new CompanyDatabas
                {
                    Id = databaseId, DatabaseName = databaseName, DateAdded = DateTime.Now, Version = "2.1",
                    InstanceId = instance.Id, CompanyApplicationId = context.CompanyApplications.Local.Single().Id
                });
                context.SaveChanges();
            }

            var manager = new CompanyDatabasesManager(DeployDb);
            // The test expects exactly one database back, carrying componentId, the seeded name as
            // ConnectionData.Database and Version as DatabaseVersion.
            var database = manager.GetCompanyDatabases(new Dictionary<Guid, Guid> { { componentId, applicationId } }).Single();
            Assert.Equal(databaseName, database.ConnectionData.Database);
            Assert.Equal(componentId, database.ComponentId);
            Assert.Equal("2.1", database.DatabaseVersion);
            Assert.False(database.AutomaticUpdate);

            // The switch is made by database id, and the re-read after it should show true.
            manager.SetDatabaseAutomaticUpdate(databaseId, true);

            Assert.True(manager.GetCompanyDatabases(new Dictionary<Guid, Guid> { { componentId, applicationId } }).Single().AutomaticUpdate);
        }

        [Fact]
        public void OfflineInstallationFile_RecordsTheVersion_AndDecidesWhetherToInstallAgain()
        {
            var applicationId = Guid.NewGuid();
            var manager = new ApplicationsManager(DeployDb);
            // Records an offline installation file: the application, key bytes, and version 21
            // ("2.1") with one active database component.
            manager.SaveInstallationFileToDatabase(new SELDANOR.Deploy.Web.DomainModel.InstallationFile
            {
                ApplicationId = applicationId,
                ApplicationName = "HR " + Unique(),
                PublicKey = new byte[] { 1, 2, 3 },
                ApplicationVersion = new SELDANOR.Deploy.Web.DomainModel.ApplicationVersion
                {
                    Id = 21,
                    Version = "2.1",
                    Components = new List<SELDANOR.Deploy.Web.DomainModel.Component>
                    {
                        new SELDANOR.Deploy.Web.DomainModel.Component { Id = Guid.NewGuid(), Name = "HR db", Type = SELDANOR.Deploy.Web.DomainModel.ComponentTypes.Database, IsActive = true }
                    }
                }
            });

            var details = manager.GetApplicationDetails(applicationId);
            Assert.Equal("2.1", details.VersionName);
            Assert.Equal(21, details.ApplicationVersionId);

            var application = new SELDANOR.Platform.Entities.Deployment.Application { Id = applicationId };
            // Version "2.1" is the one just recorded, so the test expects no install for it and an
            // install for "2.2".
            Assert.False(manager.ShouldInstallVersion(application, new List<SELDANOR.Platform.Entities.Build.ApplicationVersion> { new SELDANOR.Platform.Entities.Build.ApplicationVersion { Version = "2.1" } }));
            Assert.True(manager.ShouldInstallVersion(application, new List<SELDANOR.Platform.Entities.Build.ApplicationVersion> { new SELDANOR.Platform.Entities.Build.ApplicationVersion { Version = "2.2" } }));
        }
    }
}
