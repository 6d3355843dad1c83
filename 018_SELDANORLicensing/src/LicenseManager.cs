/*
 * Keeps an in-memory License and its backing XML file in step for seat (tenant) bookkeeping.
 * FromFile builds the License from the file's Data section (domains, applications and typed
 * limits) and then from its LocalData section (occupied seats), holding the license write lock
 * while filling it and validating at the end. OccupyTenant and DeleteTenant validate the license
 * first. UpdateFileWithTenant then rewrites the matching Seat under the write lock, and only after
 * that is the in-memory License changed. Each constructor reads the hardware id into a static
 * field that every validation call uses, and the query methods report whether an application, a
 * user limit or a numeric cap is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Licensing.DM;
using SELDANOR.Licensing.DM.Limits;
using System.IO;

namespace SELDANOR.Licensing
{
    /// <summary>
    /// Every public method other than the constructors validates the license before using it and
    /// throws when it is not valid.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// Static, so all instances share it and each constructor overwrites it; FromFile reads it,
        /// so it has to be set before a file is loaded.
        /// </summary>
        public static string generatedHardwareId;
        /// <summary>
        /// Set only by the constructors; public methods check it for null before use.
        /// </summary>
        public License License { get; private set; }

        #region License Manager creation
        /// <summary>
        /// With no path, builds an empty License that is flagged as already validated and not
        /// valid.
        /// </summary>
        public LicenseManager(string licenseFilePath = null)
        {
            // Must run before FromFile, which validates the newly read license against this static
            // value.
            generatedHardwareId = Generator.Instance.GetHardwareId();

            if (!string.IsNullOrWhiteSpace(licenseFilePath))
            {
                License = FromFile(licenseFilePath);
                return;
            }
            License = new License(null,null,null,null,null, false, null);
            License.HasBeenValidated = true;
            License.IsValid = false;
        }

        /// <summary>
        /// Builds a license from explicit identifiers without reading a file; a blank value throws
        /// ArgumentNullException named after that parameter, and the license gets no file path.
        /// </summary>
        public LicenseManager(string clientId, string environmentId, string productId, string hardwareId, string name, bool isPermissive = false)
        {
            if (string.IsNullOrWhiteSpace(clientId))
            {
                throw new ArgumentNullException("clientId");
            }
            if (string.IsNullOrWhiteSpace(productId))
            {
                throw new ArgumentNullException("productId");
            }
            if (string.IsNullOrWhiteSpace(environmentId))
            {
                throw new ArgumentNullException("environmentId");
            }
            if (string.IsNullOrWhiteSpace(hardwareId))
            {
                throw new ArgumentNullException("hardwareId");
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }

            generatedHardwareId = Generator.Instance.GetHardwareId();
            License = new License(clientId, productId, environmentId, hardwareId, name,isPermissive, null);
        }
        #endregion


        #region Write to license file
        /// <summary>
        /// Selects what UpdateFileWithTenant does with a seat; its branches test AddTenant and
        /// RemoveTenant.
        /// </summary>
        private enum Options
        {
            RemoveTenant,
            AddTenant,
            RemoveTenantsForAppId
        }

        /// <summary>
        /// Loads the XML from License.FilePath and finds the limit both in Data, which holds the
        /// cap, and in LocalData, which holds the Seats. It then adds, refreshes or removes one
        /// Seat and saves. wasAdded is set only when a new Seat is created, and wasUpdated only
        /// when a LastLoginDate is written. A blank applicationId is accepted only for the code
        /// noOfCompanies, whose limit sits directly under the domain.
        /// </summary>
        private void UpdateFileWithTenant(string domainId, string applicationId, string tenantId, string limitCode, string tenantName, Options option, bool updateDate, out bool wasAdded, out bool wasUpdated)
        {
            wasAdded = false;
            wasUpdated = false;

            if (string.IsNullOrWhiteSpace(domainId))
            {
                throw new ArgumentNullException(nameof(domainId));
            }
            if (string.IsNullOrWhiteSpace(applicationId) && limitCode!="noOfCompanies")
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                throw new ArgumentNullException(nameof(tenantId));
            }
            if (string.IsNullOrWhiteSpace(limitCode))
            {
                throw new ArgumentNullException(nameof(limitCode));
            }

            if (License == null)
                throw new ArgumentNullException("License cannot be null");

            // Lowercased because the XPath below lowercases the Id attributes with translate
            // before comparing, which makes domain, application and tenant ids match without
            // regard to case.
            domainId = domainId.ToLower();
            applicationId = (applicationId ?? "").ToLower();
            tenantId = tenantId.ToLower();

            // Held until the finally block, so the load, the seat-count check and the save run as
            // one step against other holders of this lock.
            License.EnterWriteLock();

            // Marks a domain-level company limit; it switches the XPath, the quiet return on a
            // missing limit and the stored attribute name (CompanyName instead of Username).
            bool IsNoOfCompaniesLimit = string.IsNullOrWhiteSpace(applicationId) && limitCode == "noOfCompanies";
            try
            {
                string fileName = License.FilePath;
                var xmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);

                string path = "";

                if (IsNoOfCompaniesLimit)
                {
                    // Domain-level path, e.g. domain d1 with code noOfCompanies gives
                    // Domains/Domain[... = 'd1']/Limits/Limit[@Code = 'noOfCompanies']; limit
                    // codes compare exactly, without lowercasing.
                    path =
                        "Domains/Domain[translate(@Id, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(domainId) + "]/Limits/Limit[@Code = " +
                        ToXPathLiteral(limitCode) + "]";
                }
                else
                {
                    // The same relative path is used under both License/Data and
                    // License/LocalData, so the two sections must mirror each other's structure.
                    path =
                        "Domains/Domain[translate(@Id, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(domainId) + "]/Applications/Application[translate(@Id, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(applicationId) + "]/Limits/Limit[@Code = " + ToXPathLiteral(limitCode) + "]";
                }
                
                XmlNode limitDataNode = xmlDoc.SelectSingleNode("License/Data/" + path);
                if (limitDataNode == null && option == Options.AddTenant) //if this limit does not exist and it's adding a limit, then throw an error
                {
                    // A missing company limit returns quietly with both out flags still false.
                    if (IsNoOfCompaniesLimit)
                        return;
                    throw new HandledException("Could not find limit " + limitCode + " for application " + applicationId + " and domain " + domainId, 124);
                }
                if (limitDataNode == null && option == Options.RemoveTenant) // if this limit does not exist and it's deleting a limit, then just return
                    return;

                // Seats live under LocalData, so a limit found in Data but missing here means the
                // file is malformed when adding.
                XmlNode limitLocalDataNode = xmlDoc.SelectSingleNode("License/LocalData/" + path);
                if (limitLocalDataNode == null && option == Options.AddTenant) //if this limit does not exist and it's adding a limit, then throw an error
                {
                    throw new HandledException("Wrong file structure! Could not find limit " + limitCode + " for application " + applicationId + " and domain " + domainId + " in local data section");
                }
                if (limitLocalDataNode == null && option == Options.RemoveTenant) // if this limit does not exist and it's deleting a limit, then just return
                    return;

                // Seat ids match regardless of case, so a stored Id of User1 matches tenant user1.
                XmlNode seatNode = limitLocalDataNode.SelectSingleNode("Seats/Seat[translate(@Id, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = " + ToXPathLiteral(tenantId) + "]");
                if (option == Options.RemoveTenant && seatNode == null) //if the tenant does not exist, it means it's already deleted so just skip everything or if it just does not exist, then skip everything
                    return;

                // When adding a seat that already exists, there is no capacity check and wasAdded
                // stays false. The login date is refreshed only on request, and the display name
                // is always overwritten, with a blank tenantName stored as "".
                if (option == Options.AddTenant && seatNode != null) //the tenant exists so I need to update the username and last login date
                {
                    if (updateDate)
                    {
                        var lastLoginDate = "LastLoginDate";
                        var lastLoginAttribute = seatNode.OwnerDocument.CreateAttribute(lastLoginDate);
                        lastLoginAttribute.Value = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss");

                        if (seatNode.Attributes[lastLoginDate] == null)
                            seatNode.Attributes.Append(lastLoginAttribute);
                        else seatNode.Attributes[lastLoginDate].Value = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss");

                        // Saved right after the date change; the name change below saves again.
                        xmlDoc.Save(fileName);
                        wasUpdated = true;
                    }
                    string attributeName = !IsNoOfCompaniesLimit ? "Username" : "CompanyName";
                    XmlAttribute attribute = seatNode.OwnerDocument.CreateAttribute(attributeName);
                    attribute.Value = string.IsNullOrWhiteSpace(tenantName) ? "" : tenantName;

                    if (seatNode.Attributes[attributeName] == null)
                        seatNode.Attributes.Append(attribute);
                    else seatNode.Attributes[attributeName].Value = attribute.Value;

                    xmlDoc.Save(fileName);
                    return;
                }


                if (option == Options.RemoveTenant) //if it's deleting the tenant, it deletes it
                {
                    // seatNode is non-null here because the remove-without-seat case returned
                    // above.
                    limitLocalDataNode.SelectSingleNode("Seats").RemoveChild(seatNode);
                }
                else if (option == Options.AddTenant) //if this tenant does not exist and it needs to be added, then add it
                {
                    // AddTenant checks the cap from the Data node before inserting, so an exceeded
                    // limit throws and the file is not saved.
                    bool wasUpdatedHere;
                    AddTenant(limitLocalDataNode, limitDataNode, domainId, applicationId, tenantId, limitCode, tenantName,
                              ref xmlDoc, updateDate, out wasUpdatedHere, IsNoOfCompaniesLimit);
                    wasAdded = true;
                    if (wasUpdatedHere) wasUpdated = true;
                }
                // One save covers both the removal and the insertion.
                xmlDoc.Save(fileName);
            }
            finally
            {
                // Runs on normal exit, on the early returns and when a lookup throws.
                License.ExitWriteLock();
            }

        }

        /// <summary>
        /// Quotes a value as an XPath 1.0 string literal, which has no escape characters. Without
        /// apostrophes it uses single quotes. With apostrophes but no double quotes it uses double
        /// quotes, so x'y becomes "x'y". With both kinds it splits on the apostrophes inside
        /// concat, so a'b"c becomes concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Checks the limit before appending a Seat. Type 1 is a numeric cap: with a cap of 5 and 5
        /// seats, 5 &gt;= 5 throws, while with 4 seats the new seat is added. A cap of 0 or below
        /// never blocks. Type 2 (boolean), any other type and an unparsable value all throw, so
        /// only counting limits can receive seats.
        /// </summary>
        private void AddTenant(XmlNode limitLocalDataNode, XmlNode limitDataNode, string domainId, string applicationId, string tenantId, string limitCode,string tenantName,
                               ref XmlDocument xmlDoc, bool updateDate, out bool wasUpdated, bool isNoOfCompaniesLimit)
        {
            wasUpdated = false;
            // Counts the seats in the loaded file rather than in memory, so the check uses the
            // same data that is about to be saved.
            int tenantsNumber = limitLocalDataNode.SelectNodes("Seats/Seat").Count; //fetch local nodes
                                                                                    //check for limit broken
            int numericType = DataConverter.ToInt32(XmlHelper.GetAttributeValue(limitDataNode, "Type"), 0);
            int x;
            if (numericType == 1 && int.TryParse(limitDataNode.InnerText, out x)) //if it's a valid number
            {
                if (tenantsNumber >= x && x > 0) //it's broken
                {
                    throw new HandledException("Cannot save tenant to file! Exceeded limit!", 124);
                }
            }
            else
            {
                bool b;
                if(numericType==2 && bool.TryParse(limitDataNode.InnerText, out b)) //if it's a valid boolean, no need to add something because this does not count the number of computers/apps etc, just true and false
                {
                    throw new HandledException("Cannot save tenant to file for a boolean limit!");
                } else throw new HandledException("Invalid limit type for limit " + limitCode + " in application " + applicationId + " and domain " + domainId + "!");
            }

            var xmlNode = xmlDoc.CreateElement("Seat");
            // The caller has already lowercased the id, so newly written seat ids are lowercase.
            xmlNode.SetAttribute("Id", tenantId);
            if (updateDate)
            {
                xmlNode.SetAttribute("LastLoginDate", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss"));
                wasUpdated = true;
            }
            var _tenantName = string.IsNullOrWhiteSpace(tenantName) ? "" : tenantName;
            if (!isNoOfCompaniesLimit)
                xmlNode.SetAttribute("Username", _tenantName);
            else xmlNode.SetAttribute("CompanyName", _tenantName);

            // InsertBefore with a null reference node appends the Seat as the last child of Seats.
            limitLocalDataNode.SelectSingleNode("Seats").InsertBefore(xmlNode, null);
        }
        #endregion

        #region Interface methods: OccupyTenant, DeleteTenant
        /// <summary>
        /// Validates the license against the hardware id and requires the lowercased domain to be
        /// known in memory. It writes the file first, then updates the in-memory license with the
        /// flags the file write reported. If the file write throws, memory is left unchanged.
        /// </summary>
        public void OccupyTenant(string domainId, string applicationId, string tenantId, string limitCode, bool updateDate, string tenantName)
        {
            if (License == null) throw new HandledException("License not initialized.");

            License.Validate(generatedHardwareId);

            if (!License.IsValid)
            {
                throw new HandledException("Invalid license", 123);
            }

            domainId = domainId.ToLower();
            applicationId = (applicationId ?? "").ToLower();
            tenantId = tenantId.ToLower();

            if (!License.Domains.ContainsKey(domainId))
            {
                throw new HandledException("License for domain " + domainId + " not found", 125);
            }

            bool wasAdded = false, wasUpdated = false;
            UpdateFileWithTenant(domainId, applicationId, tenantId, limitCode, tenantName, Options.AddTenant, updateDate, out wasAdded, out wasUpdated);

            // The in-memory login date stays empty when no date update was asked for.
            string lastLoginDate = string.Empty;
            if (updateDate)
            {
                lastLoginDate = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss");
            }

            License.AddTenant(domainId, applicationId,limitCode, tenantId, lastLoginDate, wasAdded, wasUpdated, tenantName);
        }

        /// <summary>
        /// Removes one seat from the file, then from memory; a missing limit or seat in the file is
        /// not an error, and the in-memory removal still runs.
        /// </summary>
        public void DeleteTenant(string domainId, string applicationId, string tenantId, string limitCode)
        {
            if (License == null) throw new HandledException("License not initialized.");

            License.Validate(generatedHardwareId);

            if (!License.IsValid)
            {
                throw new HandledException("Invalid license", 123);
            }

            domainId = domainId.ToLower();
            applicationId = (applicationId ?? "").ToLower();
            tenantId = tenantId.ToLower();

            bool wasAdded = false, wasUpdated = false;
            UpdateFileWithTenant(domainId, applicationId, tenantId, limitCode, "", Options.RemoveTenant, false, out wasAdded, out wasUpdated);
            License.RemoveTenant(domainId, applicationId, limitCode, tenantId);
        }

        /// <summary>
        /// Clears the seats of one limit code, or of every limit of the application when limitCode
        /// is blank. An invalid license throws, but any later failure is logged and swallowed, so
        /// callers get no exception for lookup or file errors.
        /// </summary>
        public void DeleteTenantsForApplicationAndDomain(string domainId, string applicationId, string limitCode)
        {
            if (License == null) throw new HandledException("License not initialized.");

            License.Validate(generatedHardwareId);

            if (!License.IsValid)
            {
                throw new HandledException("Invalid license", 123);
            }

            try
            {
                domainId = domainId.ToLower();
                applicationId = (applicationId ?? "").ToLower();

                List<string> limitCodeList = new List<string>();
                bool IsNoOfCompaniesLimit = string.IsNullOrWhiteSpace(applicationId) && limitCode == "noOfCompanies";

                if (!string.IsNullOrWhiteSpace(limitCode))
                {
                    limitCodeList.Add(limitCode);
                }
                else if (IsNoOfCompaniesLimit)
                {
                    limitCodeList = License.Domains[domainId].Limits.Select(l => l.Key).ToList();
                }
                else
                {
                    // A missing domain or application makes this lookup throw, which lands in the
                    // catch below.
                    limitCodeList = License.Domains[domainId].Applications[applicationId].Limits.Select(l => l.Key).ToList();
                }

                foreach (var ltd in limitCodeList)
                {
                    DeleteTenantsForApp(domainId, applicationId, ltd, IsNoOfCompaniesLimit);
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
            }
        }

        /// <summary>
        /// Reads the tenant list of a CountLimit at domain or application level, then deletes each
        /// tenant through DeleteTenant. That call re-validates the license and updates the file and
        /// memory for each tenant in turn. A missing key, or a limit that is not a CountLimit,
        /// throws inside the try; the error is logged and the method ends.
        /// </summary>
        private void DeleteTenantsForApp(string domainId, string applicationId, string limitCode, bool IsNoOfCompaniesLimit)
        {
            List<LimitTenant> tenants = new List<LimitTenant>();
            try
            {
                domainId = domainId.ToLower();
                applicationId = (applicationId ?? "").ToLower();

                if (IsNoOfCompaniesLimit)
                {
                    tenants = ((CountLimit)License.Domains[domainId].Limits[limitCode]).Tenants;
                }
                else
                {
                    tenants =
                        ((CountLimit)License.Domains[domainId].Applications[applicationId].Limits[limitCode]).Tenants;
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Error(exc);
                return;
            }

            if (tenants == null) return;
            // A snapshot, so the loop does not depend on the list while DeleteTenant removes
            // tenants from the license.
            LimitTenant[] tenantArray = tenants.ToArray();
            for (int i = 0; i < tenantArray.Length; i++)
            {
                DeleteTenant(domainId, applicationId, tenantArray[i].Id.ToLower(), limitCode);
            }
        }

        #endregion

        #region public methods which return limits from license:
        /// <summary>
        /// Returns false for a null license, null ids, an unknown domain or a domain without
        /// applications. Past those checks, a permissive license accepts any application id. An
        /// invalid license throws rather than returning false, even for null ids, because
        /// validation comes first.
        /// </summary>
        public bool CheckApplicationInLicense(string domainId,string applicationId)
        {
            if (License == null) return false;
            License.Validate(generatedHardwareId);

            if (!License.IsValid)
            {
                throw new HandledException("Invalid license!", 123);
            }

            if (applicationId == null || domainId == null)
                return false;

            domainId = domainId.ToLower();
            applicationId = applicationId.ToLower();

            if (License.Domains == null || !License.Domains.ContainsKey(domainId) ||
                License.Domains[domainId].Applications == null)
                return false;

            try
            {
                return License.IsPermissive || License.Domains[domainId].Applications.ContainsKey(applicationId);
            }catch(Exception)
            {
                return false;
            }
            
        }

        /// <summary>
        /// True only when the domain, the application and a limit with code noOfUsers all exist;
        /// ids are lowercased but the code is matched exactly. Unlike CheckApplicationInLicense,
        /// this check gives a permissive license no special treatment.
        /// </summary>
        public bool CheckApplicationHasNoOfUsersLimit(string domainId, string applicationId)
        {
            if (License == null) return false;
            License.Validate(generatedHardwareId);

            if (!License.IsValid)
            {
                throw new HandledException("Invalid license!", 123);
            }

            if (applicationId == null || domainId == null)
                return false;

            domainId = domainId.ToLower();
            applicationId = applicationId.ToLower();

            if (License.Domains == null || !License.Domains.ContainsKey(domainId) ||
                License.Domains[domainId].Applications == null ||
                 !License.Domains[domainId].Applications.ContainsKey(applicationId) ||
                License.Domains[domainId].Applications[applicationId].Limits == null ||
                !License.Domains[domainId].Applications[applicationId].Limits.ContainsKey("noOfUsers"))
                return false;

            return true;
        }

        /// <summary>
        /// Returns the MaxValue of a CountLimit, or 0 when the domain, application or limit is
        /// missing or the limit is not a CountLimit; a null applicationId is looked up as "".
        /// AddTenant's check also treats a cap of 0 as no cap.
        /// </summary>
        public int GetLimitNumber(string domainId, string applicationId, string limitCode)
        {
            domainId = domainId.ToLower();
            applicationId = (applicationId ?? "").ToLower();

            if (License == null) throw new HandledException("License not initialized.");
            License.Validate(generatedHardwareId);

            if (!License.IsValid)
            {
                throw new HandledException("Invalid license!", 123);
            }

            if (License.Domains.ContainsKey(domainId))
            {
                Domain domain = License.Domains[domainId];
                if (domain.Applications.ContainsKey(applicationId))
                {
                    DM.Application app = domain.Applications[applicationId];
                    if (app.Limits.ContainsKey(limitCode))
                    {
                        Limit limit = app.Limits[limitCode];
                        if (limit != null && limit is CountLimit)
                        { return ((CountLimit)limit).MaxValue; }
                    }
                }
            }
            return 0;
        }
        #endregion

        #region Read from license file
        /// <summary>
        /// Builds a License from the XML in three steps: the header values from License/Data, then
        /// each domain with its domain-level limits, applications and application limits, then the
        /// seats from License/LocalData. The write lock is held while filling the license and
        /// released before Validate runs against the static hardware id. A missing file, a missing
        /// Data or LocalData node, or an unparsable DateGenerated throws.
        /// </summary>
        private static License FromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(filePath);
            }

            License license = new License();
            
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filePath);

            var data = xmlDoc.SelectSingleNode("License/Data");
            if (data == null)
            {
                throw new HandledException("Data node is null");
            }

            string clientId = XmlHelper.GetInnerText(data, "ClientId");
            string environmentId = XmlHelper.GetInnerText(data, "EnvironmentId");
            string productId = XmlHelper.GetInnerText(data, "ProductId");
            string hardwareId = XmlHelper.GetInnerText(data, "HardwareId");
            string dateGenerated = XmlHelper.GetInnerText(data, "DateGenerated");
            string name = XmlHelper.GetInnerText(data, "Name");
            string permissive = XmlHelper.GetInnerText(data, "IsPermissive");

            license = new License(clientId, productId, environmentId, hardwareId, name, DataConverter.ToBoolean(permissive), filePath);
            license.EnterWriteLock();

            // DateGenerated is parsed with en-US rules, so the same text parses the same way
            // whatever the machine culture is.
            var cultureInfo = new System.Globalization.CultureInfo("en-US");
            DateTime parsedResult;
            if (DateTime.TryParse(dateGenerated, cultureInfo, System.Globalization.DateTimeStyles.None, out parsedResult))
            {
                license.DateGenerated = parsedResult;
            }
            else
            {
                throw new HandledException("Cannot parse dateGenerated!");
            }

            var domains = data.SelectNodes("Domains/Domain");
            if (domains == null)
            {
                throw new HandledException("Domains node is null or empty");
            }

            // All Data domains, applications and limits are registered before LocalData seats are
            // read below.
            foreach (XmlNode domain in domains)
            {
                string domainId = XmlHelper.GetAttributeValue(domain, "Id"); //returns string
                var domainLimits = ReadLimitFromFile(domain);
                if (domainLimits == null)
                {
                    domainLimits = new List<Limit>(); //empty limit set, but at least it's not null
                }
                // Limits declared directly under the domain, such as a company limit, are passed
                // with the domain; application limits are added one by one below.
                license.AddDomain(domainId, string.Empty, domainLimits);

                var applications = domain.SelectNodes("Applications/Application");
                if (applications == null)
                {
                    throw new HandledException("Applications node is null or empty");
                }
                foreach (XmlNode app in applications)
                {
                    string id = XmlHelper.GetAttributeValue(app, "Id");
                    string name_x = XmlHelper.GetAttributeValue(app, "Name");

                    // The application is registered under the domain id exactly as read from the
                    // file, before its limits are added.
                    license.AddApplication(id, name_x, domainId);

                    var limits = ReadLimitFromFile(app);
                    if (limits == null) continue;
                    foreach (var l in limits)
                    {
                        license.AddLimit(id, l, domainId);
                    }
                }
            }

            var localData = xmlDoc.SelectSingleNode("License/LocalData");
            if (localData == null)
            {
                throw new HandledException("Local data node is null or empty");
            }

            var localDataDomains = localData.SelectNodes("Domains/Domain");
            if (localDataDomains == null)
            {
                throw new HandledException("Local data domains node is null or empty");
            }
            foreach (XmlNode domain in localDataDomains)
            {
                string domainId = XmlHelper.GetAttributeValue(domain, "Id");
                // A null application id marks these seats as domain-level.
                ReadTenantsFromFile(domain, domainId, null, ref license);

                var localDataApps = domain.SelectNodes("Applications/Application");
                if (localDataApps == null)
                {
                    throw new HandledException("Local data applications node is null or empty");
                }

                foreach (XmlNode localdataApp in localDataApps)
                {
                    string appId = XmlHelper.GetAttributeValue(localdataApp, "Id");
                    ReadTenantsFromFile(localdataApp, domainId, appId, ref license);
                }
            }

            license.ExitWriteLock();

            license.Validate(generatedHardwareId);

            return license;
        }

        /// <summary>
        /// Adds every Seat under each Limit of a domain or application node to the license, with
        /// wasAdded true and wasUpdated false. A non-blank appId reads the Username attribute and a
        /// blank one reads CompanyName, matching what UpdateFileWithTenant writes.
        /// </summary>
        private static void ReadTenantsFromFile(XmlNode node, string domainId, string appId, ref License license)
        {
            var limits = node.SelectNodes("Limits/Limit");
            if (limits == null)
            {
                throw new HandledException("Limits node is null or empty");
            }

            foreach (XmlNode limit in limits)
            {
                string limitCode = XmlHelper.GetAttributeValue(limit, "Code");
                foreach (XmlNode tenantNode in limit.SelectNodes("Seats/Seat"))
                {
                    string tenantId = XmlHelper.GetAttributeValue(tenantNode,"Id");
                    string lastLoginDate = XmlHelper.GetAttributeValue(tenantNode, "LastLoginDate");
                    string tenantName = !string.IsNullOrWhiteSpace(appId) ? XmlHelper.GetAttributeValue(tenantNode, "Username") : XmlHelper.GetAttributeValue(tenantNode, "CompanyName");

                    license.AddTenant(domainId, appId, limitCode, tenantId, lastLoginDate, true, false, tenantName);

                }
            }
        }

        /// <summary>
        /// Turns each Limit element into a typed limit. Type 1 needs integer text and gives a
        /// CountLimit, so Type="1" with text 10 gives a cap of 10. Type 2 needs true or false in
        /// any letter case and gives a BooleanLimit. Any other type, including one read as 0, or a
        /// value of the wrong form, throws, so a single bad limit fails the whole load. Returns an
        /// empty list when no Limit elements exist.
        /// </summary>
        private static List<Limit> ReadLimitFromFile(XmlNode node)
        {
            List<Limit> limits = new List<Limit>();

            var appLimits = node.SelectNodes("Limits/Limit");

            if (appLimits == null)
            {
                throw new HandledException("Limits node is null or empty");
            }

            foreach (XmlNode appLimit in appLimits)
            {
                int limitType = DataConverter.ToInt32(XmlHelper.GetAttributeValue(appLimit, "Type"), 0);
                string limitCode = XmlHelper.GetAttributeValue(appLimit, "Code");
                string limitValue = appLimit.InnerText;

                Limit limit = null;
                int i;
                if (limitType == 1 && int.TryParse(limitValue, out i))
                {
                    limit = new CountLimit(limitCode, "", DataConverter.ToInt32(limitValue));
                }
                else if (limitType == 1) //if it's numeric, it should have a number value so at this point it doesn't
                {
                    throw new HandledException("Incorrect limit value for numeric");
                }
                else if (limitType == 2)
                {
                    if (limitValue.ToLower() == "false" || limitValue.ToLower() == "true")
                    {
                        limit = new BooleanLimit(limitCode, "", DataConverter.ToBoolean(limitValue));
                    }
                }

                if (limitType == 2 && limit == null)
                {
                    //if it's boolean, it reaches here so it's not true or false
                    throw new HandledException("Available limit values for boolean: true, false");
                }
                else if (limit == null) //if no limit reaches here, it's undefined, should implement it in this system
                {
                    throw new HandledException("Available limit types: CountLimit (1), BooleanLimit(2)");
                }
                limits.Add(limit);
            }

            return limits;
        }
        #endregion

    }
}
