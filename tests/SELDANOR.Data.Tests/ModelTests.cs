/*
 * Writes rows through the database-first contexts and reads them back through the repositories, on
 * a shared MariaDB database. No test deletes what it writes, so keys and names carry random parts
 * from Unique or new Guids, and each test checks only its own rows. Repositories take a named
 * connection string such as "name=AdminEntities", and parameterless contexts seed and inspect the
 * data.
 */
using System;
using System.Linq;
using Xunit;

namespace SELDANOR.Data.Tests
{
    /// Each database-first model (embedded csdl/ssdl/msl, MySql.Data provider, MariaDB schema) through the project's own
    /// repositories, as the programs use them. Needs MariaDB on 127.0.0.1:3306 (tests/servers/mariadb.sh).
    public class ModelTests
    {
        /// <summary>
        /// Takes twelve hex characters of a new Guid, enough to keep values from separate runs
        /// apart; the IP strings built from it serve only as unique keys.
        /// </summary>
        static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 12);

        [Fact]
        public void DeployMasterRegistersServerOnceByIp()
        {
            var ip = "10.0.0." + Unique();
            // Each registration uses a fresh repository, so nothing held from the first call can
            // answer the second.
            var first = new Deploy.Soldavik.DL.InfrastructureRepository("name=AdminEntities").RegisterServer("srv-a", ip);
            var again = new Deploy.Soldavik.DL.InfrastructureRepository("name=AdminEntities").RegisterServer("srv-b", ip);

            // The same IP gives the same id: the second call updates the existing server instead
            // of adding one.
            Assert.Equal(first, again);
            using (var db = new Deploy.Soldavik.DL.AdminEntities())
            {
                Assert.Equal("srv-b", db.Servers.Single(s => s.IP == ip).Name);
                // The new name reaches both the Servers and the InstanceServers tables.
                Assert.Equal("srv-b", db.InstanceServers.Single(s => s.IP == ip).Name);
            }
        }

        [Fact]
        public void AgentRegisteredAgainKeepsTheSameWindowsVersionText()
        {
            var ip = "10.1.0." + Unique();
            var environmentId = Guid.NewGuid();
            using (var db = new Deploy.Soldavik.DL.AdminEntities())
            {
                // The agent's environment must exist first, together with its stage.
                var stage = new Deploy.Soldavik.DL.Stage { Id = Guid.NewGuid(), Name = "data", Branch = "main" };
                db.Stages.Add(stage);
                db.Environments.Add(new Deploy.Soldavik.DL.Environment { Id = environmentId, Name = "data", StageId = stage.Id });
                db.SaveChanges();
            }
            var os = new Platform.Entities.Hardware.OperatingSystem { Manufacturer = "Microsoft Corporation", Name = "Windows Server 2016", Version = "10.0.14393" };
            // Reads through a fresh context each time, so the value comes from the database and
            // not from a tracked entity.
            Func<string> stored = () => { using (var db = new Deploy.Soldavik.DL.AdminEntities()) return db.Servers.Single(s => s.IP == ip).WindowsVersion; };

            new Deploy.Soldavik.DL.AgentsRepository("name=AdminEntities").AddEditServerAndAgent(environmentId, "srv", ip, "1.0", os);
            var created = stored();
            new Deploy.Soldavik.DL.AgentsRepository("name=AdminEntities").AddEditServerAndAgent(environmentId, "srv", ip, "1.0", os);

            // Registering the unchanged agent again must leave the version text stored by the
            // first registration.
            Assert.Equal(created, stored());
            using (var db = new Deploy.Soldavik.DL.AdminEntities())
            {
                // The deploy master's tests send commands to every active agent of this database.
                db.Agents.Single(a => a.IP == ip).IsActive = false;
                db.SaveChanges();
            }
        }

        [Fact]
        public void InstallationWithCriticalAndNonCriticalErrorsIsStoredAsFailed()
        {
            var repository = new Deploy.Soldavik.DL.InstallationsRepository("name=AdminEntities");
            var id = repository.EnqueueInstallation(Guid.NewGuid(), 1, "1.0");

            // With both error flags set, the stored status must be Failed.
            repository.FinishInstallation(new Platform.Entities.Deployment.Requests.InstallRequest { InstallationId = id, HasCriticalError = true, HasNonCriticalError = true }, true);

            using (var db = new Deploy.Soldavik.DL.AdminEntities())
                Assert.Equal((int)Platform.Entities.Deployment.InstallationStatus.Failed, db.Installations.Single(i => i.Id == id).Status);
        }

        [Fact]
        public void AgentComponentInstallationFinishesOnAnAgentWithoutTheComponent()
        {
            var repository = new Deploy.Soldavik.DL.InstallationsRepository("name=AdminEntities");
            var installationId = repository.EnqueueInstallation(Guid.NewGuid(), 1, "1.0");
            var agentId = Guid.NewGuid();
            var componentId = Guid.NewGuid();
            using (var db = new Deploy.Soldavik.DL.AdminEntities())
            {
                // The component, the agent and the installation's component row are seeded before
                // the agent starts installing it.
                db.Components.Add(new Deploy.Soldavik.DL.Component { Id = componentId, Name = "c" + Unique(), IsActive = true });
                db.Agents.Add(new Deploy.Soldavik.DL.Agent { Id = agentId, DateCreated = DateTime.Now });
                db.InstallationComponents.Add(new Deploy.Soldavik.DL.InstallationComponent { Id = Guid.NewGuid(), InstallationId = installationId, ComponentId = componentId, Version = "1.0" });
                db.SaveChanges();
            }
            var id = repository.StartAgentComponentInstallation(installationId, agentId, componentId, "1.0");

            // Finishing through a new repository finds the row by its id alone.
            new Deploy.Soldavik.DL.InstallationsRepository("name=AdminEntities").FinishAgentComponentInstallation(id, true);

            using (var db = new Deploy.Soldavik.DL.AdminEntities())
            {
                var finished = db.AgentInstallationComponents.Single(a => a.Id == id);
                Assert.True(finished.Success);
                // A successful finish records both the flag and an end date.
                Assert.NotNull(finished.EndDate);
            }
        }

        [Fact]
        public void DeployWebListsAddedApplicationWithoutInstallation()
        {
            var repository = new Deploy.Web.DAL.ApplicationsRepository("name=WebAdminEntities");
            var applicationId = Guid.NewGuid();
            // AddApplication returns the installed-application row id, which differs from the
            // application id it carries.
            var id = repository.AddApplication(new Deploy.Web.DAL.InstalledApplication { ApplicationId = applicationId, Name = "app " + Unique() });

            var listed = new Deploy.Web.DAL.ApplicationsRepository("name=WebAdminEntities").GetInstalledApplications().Single(a => a.InstalledApplicationId == id);
            Assert.Equal(applicationId, listed.Id);
            // The version name is null because no installation of the application exists.
            Assert.Null(listed.VersionName);

            // Added again under its application id: the row is renamed, not repeated.
            Assert.Equal(id, repository.AddApplication(new Deploy.Web.DAL.InstalledApplication { ApplicationId = applicationId, Name = "renamed" }));
            Assert.Equal("renamed", new Deploy.Web.DAL.ApplicationsRepository("name=WebAdminEntities").GetInstalledApplications().Single(a => a.Id == applicationId).Name);
        }

        [Fact]
        public void SolsaVoReturnsOnlyUsersOfTheCompanyAmongTheLogins()
        {
            var code = "C" + Unique();
            using (var db = new Deploy.Soldavik.SolsaVo.DL.SolsaVoEntities())
            {
                var company = new Deploy.Soldavik.SolsaVo.DL.SOCIETATI { SCT_COD = code, SCT_NUME = code, DOM_UID = Guid.NewGuid() };
                // Two users belong to the company; the third is added without a company and,
                // although its login is requested, must not be returned.
                company.USERI.Add(new Deploy.Soldavik.SolsaVo.DL.USERI { USR_LOGIN = code + "a", USR_NUME = "Ana", DATA_ULTIMA_MODIFICARE_PAROLA = DateTime.Now });
                company.USERI.Add(new Deploy.Soldavik.SolsaVo.DL.USERI { USR_LOGIN = code + "b", DATA_ULTIMA_MODIFICARE_PAROLA = DateTime.Now });
                db.SOCIETATIs.Add(company);
                db.USERI.Add(new Deploy.Soldavik.SolsaVo.DL.USERI { USR_LOGIN = code + "c", DATA_ULTIMA_MODIFICARE_PAROLA = DateTime.Now });
                db.SaveChanges();
            }

            var users = new Deploy.Soldavik.SolsaVo.DL.SocietatiRepository("name=SolsaVoEntities")
                .GetUsers(code, new System.Collections.Generic.List<string> { code + "a", code + "b", code + "c" }).OrderBy(u => u.Login).ToList();

            Assert.Equal(new[] { code + "a", code + "b" }, users.Select(u => u.Login));
            // A user without a name is listed under its login.
            Assert.Equal(new[] { "Ana", code + "b" }, users.Select(u => u.Name));
            Assert.Contains(new Deploy.Soldavik.SolsaVo.DL.SocietatiRepository("name=SolsaVoEntities").GetCompanies(), c => c.Code == code);
        }

        [Fact]
        public void TesterReadsTheErrorLogOfABuild()
        {
            var sid = Guid.NewGuid();
            using (var db = new Tasks.Tester.DAL.ProjectsEntities())
            {
                var build = new Tasks.Tester.DAL.ApplicationBuild { ApplicationStageId = Guid.NewGuid(), DateAdded = DateTime.Now, SId = sid };
                // The two log entries have different types; only the message of the Type 3 entry
                // is expected as the build error.
                build.ApplicationBuildLogs.Add(new Tasks.Tester.DAL.ApplicationBuildLog { Date = DateTime.Now, Message = "compiled", Type = 1 });
                build.ApplicationBuildLogs.Add(new Tasks.Tester.DAL.ApplicationBuildLog { Date = DateTime.Now, Message = "CS0001 broken", Type = 3 });
                db.ApplicationBuilds.Add(build);
                db.SaveChanges();
            }

            var repository = new Tasks.Tester.DAL.BuildResultRepository("name=ProjectsEntities");
            // GetBuildBySID reports whether a build with that SID exists.
            Assert.True(repository.GetBuildBySID(sid));
            Assert.Equal("CS0001 broken", repository.GetApplicationBuildError(sid));
        }
    }
}
