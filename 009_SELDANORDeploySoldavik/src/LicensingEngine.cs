/*
 * Collects users and companies added beyond license limits into an XML file and emails them once a
 * day. Other code calls WriteInFile to append entries, each resolved to its domain name and
 * skipped when an identical entry exists. Start runs a loop that, once any permissive license is
 * present, sleeps until the configured time of day and then calls SendEmail. SendEmail renders the
 * entries through a Handlebars template, attaches a snapshot of each valid permissive license's
 * LocalData and deletes both files after sending. The users file path and the isWriting flag are
 * shared between writers and the sender.
 */
using HandlebarsDotNet;
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Licensing;
using System.Data;
using SELDANOR.Logger;
using SELDANOR.Mailer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Xml;

namespace SELDANOR.Deploy.Soldavik
{
    public class LicensingEngine
    {
        private static LicensingEngine instance;
        /// <summary>
        /// Interval between sends, used to work out the wait once today's run time has passed.
        /// </summary>
        private static TimeSpan waitTime = new TimeSpan(24, 0, 0);
        /// <summary>
        /// Time of day at which the report is sent.
        /// </summary>
        private static TimeSpan timeToRun;
        private bool isRunning;
        private string usersFileDirectory;
        private string usersFile;
        private string localDataFile;
        /// <summary>
        /// Busy flag that makes WriteInFile callers wait while another call is writing the users
        /// file.
        /// </summary>
        private bool isWriting = false;

        public static LicensingEngine Instance => instance ?? (instance = new LicensingEngine());

        private LicensingEngine()
        {
            // The configured value is parsed as a time of day such as "17:30"; anything that fails
            // to parse falls back to 17:00.
            var wasParsingSucceded = TimeSpan.TryParse(Configuration.LicensingEmailHour, out var parsedTimeSpan);
            LicensingEngine.timeToRun = wasParsingSucceded ? parsedTimeSpan : new TimeSpan(17, 0, 0);
            this.usersFileDirectory = System.IO.Path.Combine(SELDANOR.Deploy.Soldavik.Configuration.GetCurrentDirectoryPath(), SELDANOR.Deploy.Soldavik.Configuration.LicensingNewUsersFolder);
            // CreateDirectory does nothing when the folder already exists, so this is harmless on
            // every start.
            Directory.CreateDirectory(this.usersFileDirectory);
            var fileName = SELDANOR.Deploy.Soldavik.Configuration.LicensingNewUsersFileName;
            this.usersFile = System.IO.Path.Combine(this.usersFileDirectory, fileName);
            var localDataFilename = SELDANOR.Deploy.Soldavik.Configuration.LicensingLocalDataFileName;
            this.localDataFile = System.IO.Path.Combine(this.usersFileDirectory, localDataFilename);
        }

        public void WriteInFile(string username, 
                                Guid userId, 
                                string action, 
                                string application, 
                                string company, 
                                string role, 
                                Guid domaindId, 
                                string environment,
                                Guid? companyId = null, 
                                bool isNoOfCompaniesLimit = false)
        {
            // Polls once a second until the running write clears the flag in its finally.
            while (this.isWriting)
            {
                Thread.Sleep(1000);
            }

            try
            {
                this.isWriting = true;
                // The first write after a send, which deletes the file, starts from an empty
                // data/users/companies structure.
                if (!System.IO.File.Exists(this.usersFile))
                {
                    this.CreateUsersFile();
                }

                var doc = new XmlDocument();
                doc.Load(this.usersFile);
                var nodeUsers = doc.SelectSingleNode("data/users");
                var nodeCompanies = doc.SelectSingleNode("data/companies");
                if (nodeUsers == null)
                {
                    this.CreateUsersFile(); // create file as it is empty file on this point
                    doc.Load(this.usersFile);
                    nodeUsers = doc.SelectSingleNode("data/users");
                    nodeCompanies = doc.SelectSingleNode("data/companies");
                }

                var domainName = this.TryGetDomainById(domaindId, environment);
                // isNoOfCompaniesLimit selects the target: false records a user under data/users,
                // true records a company under data/companies.
                if (!isNoOfCompaniesLimit)
                {
                    // An entry counts as a duplicate only when id, action, application, role,
                    // username and domain all match; e.g. the same user added again with a
                    // different role is written a second time.
                    var nodeExists = nodeUsers.SelectSingleNode($"user[@UserId='{userId}' and @Action='{action}' and" +
                                                                $" @Application='{application}' and @Role='{role}' and @Username='{username}' and @Domain='{domainName}']");
                    if (nodeExists != null) // write data only if there does not exist an entry for found username and domain
                        return;

                    var node = doc.CreateElement(string.Empty, "user", string.Empty);
                    nodeUsers.AppendChild(node);

                    node.SetAttribute("Username", username);
                    node.SetAttribute("UserId", userId.ToString());
                    node.SetAttribute("Action", action);
                    node.SetAttribute("Application", application);
                    node.SetAttribute("Role", role);
                    node.SetAttribute("Domain", domainName);
                    node.SetAttribute("Company", company);
                    // Stored as text in 24-hour form and shown as-is in the email.
                    node.SetAttribute("Date", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss"));

                    // Saved on every write so entries survive a restart before the daily send.
                    doc.Save(this.usersFile);
                }
                else
                {
                    var nodeExists =
                        nodeCompanies.SelectSingleNode($"company[@CompanyId='{companyId}' and @Name='{company}' " +
                                                       $"and @Action='{action}' and @Domain='{domainName}']");
                    if (nodeExists != null)
                        return;

                    var node = doc.CreateElement(string.Empty, "company", string.Empty);
                    nodeCompanies.AppendChild(node);

                    // A missing company id is still written, so the CompanyId attribute is always
                    // present for SendEmail, which reads it for every company.
                    node.SetAttribute("CompanyId", (companyId ?? Guid.Empty).ToString());
                    node.SetAttribute("Name", company);
                    node.SetAttribute("Action", action);
                    node.SetAttribute("Domain", domainName);

                    doc.Save(this.usersFile);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                this.isWriting = false;
            }

        }

        /// <summary>
        /// Parses the environment string as a Guid, looks up that environment's connection data in
        /// the admin database and asks the resulting database for the domain name. Any failure,
        /// including a non-Guid environment, is logged and gives an empty string, so the entry is
        /// still written with an empty Domain.
        /// </summary>
        private string TryGetDomainById(Guid domainId, string environment)
        {
            try
            {
                var envGuid = new Guid(environment);
                ConnectionData adminConData =
                    new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(envGuid);
                if (adminConData == null)
                {
                    throw new HandledException("Unable to get environment connection string to administration database.");
                }

                var repository = new DatabaseRepository(Configuration.GetConnectionString(adminConData, true));
                return repository.GetDomainNameFromId(domainId);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes a new file with a data root holding empty users and companies elements, replacing
        /// whatever was at the path.
        /// </summary>
        private void CreateUsersFile()
        {
            var doc = new XmlDocument();
            var node = doc.CreateElement(string.Empty, "data", string.Empty);
            doc.AppendChild(node);
            var nodeRoot = doc.CreateElement(string.Empty, "users", string.Empty);
            node.AppendChild(nodeRoot);
            var nodeCompanies = doc.CreateElement(string.Empty, "companies", string.Empty);
            node.AppendChild(nodeCompanies);

            doc.Save(this.usersFile);
        }

        /// <summary>
        /// Writes a snapshot of every valid permissive license's LocalData, one environment element
        /// each, to a timestamped file. It returns false and writes nothing when no such license
        /// exists, which makes SendEmail skip the whole send.
        /// </summary>
        private bool CreateLocalDataFile(out string fileName)
        {
            fileName = this.localDataFile;
            try
            {
                // A timestamp down to the minute and the .xml extension are appended to the
                // configured base name.
                fileName = this.localDataFile + DateTime.Now.ToString("dd_MM_yyy_hhmm") + ".xml";
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }

            if (LicenseManager.licensesManagers == null ||
                !LicenseManager.licensesManagers.Any(el => el.Value.License.IsPermissive && el.Value.License.IsValid))
            {
                return false;
            }

            try
            {
                var permissiveLicenseManagers = LicenseManager.licensesManagers
                .Where(el => el.Value.License.IsPermissive && el.Value.License.IsValid)
                .ToDictionary(x => x.Key, y => y.Value);

                XmlDocument doc = new XmlDocument();
                var rootNode = doc.CreateElement(string.Empty, "environments", string.Empty);
                doc.AppendChild(rootNode);

                foreach (var keyValueDict in permissiveLicenseManagers)
                {
                    var envNode = doc.CreateElement(String.Empty, "environment", String.Empty);
                    envNode.SetAttribute("Id", keyValueDict.Key);
                    rootNode.AppendChild(envNode); 
                    
                    var licenseFilePath = keyValueDict.Value.License.FilePath;
                    // A license whose file no longer exists still gets an environment element,
                    // only without LocalData.
                    if (File.Exists(licenseFilePath))
                    {
                        XmlDocument licenseDoc = new XmlDocument();
                        licenseDoc.Load(licenseFilePath);

                        var licenseDataNode = licenseDoc.SelectSingleNode("License/LocalData");
                        // ImportNode copies the LocalData subtree into this document, because
                        // nodes owned by the license document cannot be appended here directly.
                        var importedLicData = envNode.OwnerDocument.ImportNode(licenseDataNode, true);
                        envNode.AppendChild(importedLicData);
                    }
                }

                doc.Save(fileName);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        public void Start()
        {
            isRunning = true;

            var task = new Task(() =>
            {
                try
                {
                    while (isRunning)
                    {
                        // Until some license manager holds a permissive license there is nothing
                        // to report, so the loop rechecks every minute.
                        if (!LicenseManager.licensesManagers.Any(el => el.Value.License.IsPermissive))
                        {
                            // local licensing has not yet expired so wait at least one minute
                            Thread.Sleep(1000 * 60);
                            continue;
                        }

                        TimeSpan currentTime = DateTime.Now.TimeOfDay;
                        TimeSpan waitTime = new TimeSpan(0, 0, 0);
                        // Past the run time, the wait is the rest of the 24 hours; e.g. run time
                        // 17:00 at 18:30 gives 24:00 − 1:30 = 22:30. Before it, the wait is the
                        // gap; e.g. 09:00 gives 8:00.
                        if (currentTime > timeToRun)
                        {
                            waitTime = LicensingEngine.waitTime - (currentTime - timeToRun);
                        }

                        if (currentTime < timeToRun)
                        {
                            waitTime = timeToRun - currentTime;
                        }

                        // When the current time equals the run time exactly, both checks fail, the
                        // wait stays zero and the email is sent at once. After a send, the next
                        // pass finds the time just past the run time and waits the rest of the
                        // day.
                        Thread.Sleep(waitTime);

                        SendEmail();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
            task.Start();
        }

        /// <summary>
        /// Reads the accumulated entries, renders the report and sends it. The users file is
        /// deleted only after a send, so entries are kept for the next run when nothing is sent or
        /// no local data file can be made.
        /// </summary>
        public void SendEmail()
        {
            if (!System.IO.File.Exists(this.usersFile))
            {
                return;
            }

            var doc = new XmlDocument();
            doc.Load(this.usersFile);
            XmlNodeList nodesUsers = doc.SelectNodes("data/users/user");
            if (nodesUsers == null)
            {
                throw new HandledException("Users cannot be read!");
            }

            List<UserTenant> users = new List<UserTenant>();

            XmlNodeList nodesCompanies = doc.SelectNodes("data/companies/company");
            if (nodesCompanies == null)
            {
                throw new HandledException("Companies cannot be read!");
            }

            List<CompanyTenant> companies = new List<CompanyTenant>();

            try
            {
                // A missing attribute throws; that is logged and rethrown as HandledException, so
                // no email goes out for a partly readable file.
                foreach (XmlNode node in nodesUsers)
                {
                    users.Add(new UserTenant()
                    {
                        Username = node.Attributes["Username"].Value,
                        UserId = node.Attributes["UserId"].Value,
                        Action = node.Attributes["Action"].Value,
                        Application = node.Attributes["Application"].Value,
                        Domain = node.Attributes["Domain"].Value,
                        Company = node.Attributes["Company"].Value,
                        Role = node.Attributes["Role"].Value,
                        Date = node.Attributes["Date"].Value
                    });
                }

                foreach (XmlNode node in nodesCompanies)
                {
                    companies.Add(new CompanyTenant()
                    {
                        CompanyId = node.Attributes["CompanyId"].Value,
                        CompanyName = node.Attributes["Name"].Value,
                        Action = node.Attributes["Action"].Value,
                        Domain = node.Attributes["Domain"].Value
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc);
                throw new HandledException("Data cannot be read!");
            }


            // No entries means no local data file and no email.
            if (users.Count == 0 && companies.Count == 0)
            {
                return;
            }

            var isLocalDataFileCreated = this.CreateLocalDataFile(out var localDataFileName);
            if (!isLocalDataFileCreated)
            {
                return;
            }
            
            // All configured addresses go on one message as a comma-separated list.
            string to = String.Join(",", Configuration.LicensingEmailAddresses);
            EmailSender sender = new EmailSender(new SmtpConfiguration
            {
                From = Configuration.EmailFrom,
                Host = Configuration.EmailHost,
                IsEnabled = true,
                Password = Configuration.EmailPassword,
                Port = Configuration.EmailPort,
                Subject = "Licensing System: Utilizatori si/sau companii adaugate dupa depasirea limitei maxime!",
                To = to,
                Username = Configuration.EmailUserName,
                UseSsl = Configuration.EmailUseSSL
            });

            // The template beside the entry assembly receives an object whose users and companies
            // lists it refers to by those names.
            string templateHtml = Handlebars.Compile(System.IO.File.ReadAllText(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "Content/LicensingEmailTemplate.html")).ToString())(new { users, companies });
            List<string> attachments = new List<string>();
            if (System.IO.File.Exists(localDataFileName))
            {
                attachments.Add(localDataFileName);
            }

            Log.Error("Sending licensing email");

            sender.Send(templateHtml, true, attachments, false);

            // delete files
            if (System.IO.File.Exists(localDataFileName))
            {
                // Deleting both files after the send means the next report holds only entries
                // written afterwards; if Send throws, these lines are not reached and both files
                // stay.
                System.IO.File.Delete(localDataFileName);
            }

            if (System.IO.File.Exists(this.usersFile))
            {
                System.IO.File.Delete(this.usersFile);
            }
        }

        public void Stop()
        {
            // The loop checks the flag only between iterations, so a sleeping loop ends after its
            // current wait.
            isRunning = false;
        }
    }
}
