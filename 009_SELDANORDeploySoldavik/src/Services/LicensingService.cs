/*
 * Answers license queries and tenant bookkeeping against per-license managers held in
 * LicenseManager.licensesManagers, keyed by the lower-cased license key. Most methods follow one
 * pattern. They look up the manager and, if its loaded license is marked invalid, return a
 * Response with code 123 and an "Invalid license!" HandledException. Otherwise they call the
 * manager and turn a HandledException into Response.Data and Response.Exception instead of
 * throwing. DeleteTenant, DeleteTenantsForApplication, OccupyTenant and GetLimitNumber disable
 * LicenseStore watching around the manager call and re-enable it in finally. OccupyTenant also
 * skips recording some users, and when a permissive license reports code 124 it queues a write
 * through LicensingEngine instead of returning the error.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Platform.Entities;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Logger;
using SELDANOR.Licensing;
using SELDANOR.Licensing.DM;
using Domain = SELDANOR.Licensing.DM.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using SELDANOR.Web;
using System.Security;
using System.Security.Cryptography;
using SELDANOR.Security;
using System.Threading;
using Microsoft.Win32;

namespace SELDANOR.Deploy.Soldavik.Services
{
    public class LicensingService : ILicensingService
    {
        /// <summary>
        /// Code put in Response.Data when no manager or no loaded license exists for the key
        /// (OccupyTenant, GetLimitNumber). The HandledException returned with it is built without a
        /// code argument.
        /// </summary>
        int fileNotFoundExceptionCode = 150;

        #region LicenseManager


        /// <summary>
        /// Returns the manager's yes/no answer. A code-123 HandledException from the manager is
        /// returned inside the Response with Data=false; any other HandledException code is
        /// rethrown to the caller.
        /// </summary>
        public Response<bool> CheckApplicationInLicense(Guid domainId, Guid applicationId, string licenseKey)
        {
            // The key is lower-cased before lookup, and AddLicenseToList also lower-cases the key
            // it passes on. A null licenseKey throws NullReferenceException at ToLower.
            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];
            if (lm == null)
                throw new HandledException("License cannot be read!");

            bool check = false;
            HandledException ex = null;

            // A null License does not count as invalid: the early return needs a loaded license
            // with IsValid false. With a null License the call goes on to the manager.
            if (lm.License != null && lm.License.IsValid == false)
            {
                return new Response<bool>()
                {
                    Data = check,
                    Exception = new HandledException("Invalid license!", 123)
                };
            }

            try
            {
                check = lm.CheckApplicationInLicense(domainId.ToString(), applicationId.ToString());
            }
            catch (HandledException e)
            {
                // The bare throw keeps the original stack trace. Only code 123 becomes part of the
                // Response.
                if (e.Code != 123)
                    throw;
                ex = e;
            }

            return new Response<bool>()
            {
                Data = check,
                Exception = ex
            };
        }

        public Response<int> DeleteTenant(Guid domainId, Guid applicationId, Guid tenantId, string limitCode, string licenseKey)
        {
            // An empty limit code is rejected by throwing, before any license lookup, rather than
            // being returned in a Response.
            if (string.IsNullOrWhiteSpace(limitCode))
                throw new HandledException("Invalid limit code!");

            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];
            if (lm == null)
                throw new HandledException("License cannot be read!");
            // An empty applicationId is sent to the manager as an empty string, not as its
            // formatted Guid text.
            var appIdStr = (applicationId == Guid.Empty ? string.Empty : applicationId.ToString());
            var response = new Response<int>();

            if (lm.License != null && lm.License.IsValid == false)
            {
                // On an invalid license, 123 is placed both in Data and in the exception code.
                return new Response<int>()
                {
                    Data = 123,
                    Exception = new HandledException("Invalid license!", 123)
                };
            }

            try
            {
                // Watching is paused before the manager changes license data. The finally block
                // re-enables it on every path, including exceptions that are not HandledException
                // and so propagate.
                LicenseStore.Instance.DisableWatching();
                // If the application carries a number-of-users limit, the caller's limitCode is
                // replaced with "noOfUsers", so the deletion is counted against that limit
                // whatever code was passed.
                if (lm.CheckApplicationHasNoOfUsersLimit(domainId.ToString(), appIdStr))
                    limitCode = "noOfUsers";
                lm.DeleteTenant(domainId.ToString(), appIdStr, tenantId.ToString(), limitCode);
            }
            catch (HandledException ex)
            {
                // Data carries the failure code. On success it stays at its default of 0, so 0
                // means the deletion went through.
                response.Data = ex.Code;
                response.Exception = ex;
            }
            finally
            {
                LicenseStore.Instance.EnableWatching();
            }

            return response;
        }

        /// <summary>
        /// Differs from DeleteTenant in three ways: limitCode is optional and not validated,
        /// applicationId is always passed as its Guid text, and the manager call covers every
        /// tenant of the application in that domain.
        /// </summary>
        public Response<int> DeleteTenantsForApplication(Guid domainId, Guid applicationId, string licenseKey, string limitCode = null)
        {
            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];
            if (lm == null)
                throw new HandledException("License cannot be read!");

            var response = new Response<int>();

            if (lm.License != null && lm.License.IsValid == false)
            {
                return new Response<int>()
                {
                    Data = 123,
                    Exception = new HandledException("Invalid license!", 123)
                };
            }

            try
            {
                LicenseStore.Instance.DisableWatching();
                // The "noOfUsers" override applies only when a non-blank limitCode was given; a
                // null or blank limitCode reaches the manager unchanged.
                if (lm.CheckApplicationHasNoOfUsersLimit(domainId.ToString(), applicationId.ToString()) && !string.IsNullOrWhiteSpace(limitCode))
                    limitCode = "noOfUsers";
                lm.DeleteTenantsForApplicationAndDomain(domainId.ToString(), applicationId.ToString(), limitCode);
            }
            catch (HandledException ex)
            {
                response.Data = ex.Code;
                response.Exception = ex;
            }
            finally
            {
                LicenseStore.Instance.EnableWatching();
            }

            return response;
        }

        public Response<string> GetLicenseForValidate(bool IsPlatformAdmin, string licenseKey, string domainId = null)
        {
            // Default payload is the JSON of an empty dictionary, "{}". It is returned when the
            // key is unknown or when the manager, its license or its domain map is null.
            string license = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, Domain>());
           
            if (!LicenseManager.licensesManagers.ContainsKey(licenseKey.ToLower()))
                return new Response<string>()
                {
                    Data = license
                };

            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];
            if (lm == null || lm.License == null || lm.License.Domains == null)
                return new Response<string>() { Data = license };
            // An invalid license yields Data=null, which is distinct from the "{}" of a missing
            // license and the empty string returned below.
            if (lm.License.IsValid == false)
            {
                return new Response<string>() { Data = null };
            }

            // Platform admins get every domain serialized as is.
            if (IsPlatformAdmin)
            {
                return new Response<string>()
                {
                    Data = Newtonsoft.Json.JsonConvert.SerializeObject(lm.License.Domains)
                };
            }
            else if (IsPlatformAdmin == false && domainId != null)
            {
                // Non-admins get only the domain whose key equals domainId ignoring case. For
                // example, domainId "ABC" matches key "abc", and the result is a one-entry map, or
                // "{}" if nothing matches.
                return new Response<string>()
                {
                    Data = Newtonsoft.Json.JsonConvert.SerializeObject(lm.License.Domains
                .Where(el => el.Key.ToLower() == domainId.ToLower())
                .ToDictionary(x => x.Key, y => y.Value))
                };
            }

            // Reached only by a non-admin without a domainId; the empty string here is not valid
            // JSON, unlike the other results.
            return new Response<string>()
            {
                Data = string.Empty
            };
        }

        public Response<int> OccupyTenant(Guid domainId, Guid applicationId, Guid tenantId, string userName, string action, string company, string role, string limitCode, string licenseKey, bool updateDate)
        {
            if (string.IsNullOrWhiteSpace(limitCode))
                throw new HandledException("Invalid limit code!");
            var applicationStr = applicationId == Guid.Empty ? string.Empty : applicationId.ToString();
            var response = new Response<int>();

            // Unlike the methods above, a missing key or a null License is returned in the
            // Response with Data 150 instead of throwing.
            if (!LicenseManager.licensesManagers.ContainsKey(licenseKey.ToLower()) || LicenseManager.licensesManagers[licenseKey.ToLower()].License == null)
            {
                response.Data = fileNotFoundExceptionCode;
                response.Exception = new HandledException("License cannot be read!");

                return response;
            }
            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];

            if (lm.License != null && lm.License.IsValid == false)
            {
                return new Response<int>()
                {
                    Data = 123,
                    Exception = new HandledException("Invalid license!", 123)
                };
            }

            // By default the user lookup uses tenantId and the written name is userName. For a
            // "noOfCompanies" limit, userName may carry a company Guid, which then replaces
            // tenantId for the lookup, and the company name is written instead. For example, with
            // limitCode "noOfCompanies" and a userName that parses as Guid G, the lookup uses G
            // and writeName becomes company.
            var companyIdFromUsername = tenantId;

            var writeName = userName;
            var isNoOfCompaniesLimit = limitCode == "noOfCompanies";
            Guid cId;
            if (isNoOfCompaniesLimit && Guid.TryParse(userName, out cId))
                companyIdFromUsername = cId;

            if (isNoOfCompaniesLimit)
                writeName = company;

            try
            {
                LicenseStore.Instance.DisableWatching();
                var shouldWriteToFile = true;
                Guid environmentId = Guid.Empty;
                // The license key must also parse as a Guid, because it serves as the environment
                // id for the user lookup. If it does not, this HandledException lands in the catch
                // below like any other.
                if (!Guid.TryParse(licenseKey, out environmentId))
                    throw new HandledException("Invalid key for environment!");
                

                // Same "noOfUsers" override as in DeleteTenant.
                if (lm.CheckApplicationHasNoOfUsersLimit(domainId.ToString(), applicationStr))
                    limitCode = "noOfUsers";
                // If the looked-up user's email contains either configured constant, nothing is
                // written. The call still returns Data 0 and no exception, exactly like a
                // successful write. A missing user or a null email does not block the write.
                var adminUser = new DatabaseManager().GetUserById(environmentId, companyIdFromUsername);
                if (adminUser != null && adminUser.Email != null)
                {
                    if (adminUser.Email.Contains(Constants.RSEmails) || adminUser.Email.Contains(Constants.AdminEmail))
                    {
                        shouldWriteToFile = false;
                    }
                }
                if (shouldWriteToFile)
                    lm.OccupyTenant(domainId.ToString(), applicationStr, tenantId.ToString(), limitCode, updateDate, writeName);
            }
            catch (HandledException ex)
            {
                // Code 124 on a permissive license is not returned to the caller; the Response
                // stays Data 0 with no exception. The check at the top already ensured License was
                // non-null for this entry.
                if (ex.Code == 124 && lm.License.IsPermissive)
                {
                    // The queued write runs after this method returns, so it falls outside the
                    // DisableWatching/EnableWatching pair around the manager call.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        // When the application is not found, the name falls back to
                        // applicationStr, which is an empty string for an empty applicationId.
                        var applicationName = applicationStr;
                        var app = LicenseManager.GetApplicationById(applicationId);
                        if (app != null)
                            applicationName = app.Name;
                        LicensingEngine.Instance.WriteInFile(userName, companyIdFromUsername, action, applicationName, company, role, domainId, licenseKey, tenantId, isNoOfCompaniesLimit);
                    });
                }
                else
                {
                    response.Data = ex.Code;
                    response.Exception = ex;
                }
            }
            finally
            {
                LicenseStore.Instance.EnableWatching();
            }
            return response;
        }

        public void AddLicenseToList(string licenseKey, string content)
        {
            // Both arguments must be non-empty. The ArgumentNullException thrown here names
            // neither parameter.
            if (string.IsNullOrEmpty(licenseKey) || string.IsNullOrEmpty(content))
            {
                throw new ArgumentNullException();
            }

            LicenseManager.AddLicenseFileInFolder(content, licenseKey.ToLower());
        }

        public string GenerateHardwareId()
        {
            return Generator.Instance.GetHardwareId();
        }

        public string GetActiveLicenseContent(Guid environmentId)
        {
            string content = string.Empty;
            // The application is always the HRP platform constant; only the environment varies
            // between calls.
            Guid applicationId = Constants.HRPPlatformApplicationId;
            UsingServiceClient.Do<PlatformServicesServiceReference.DeployWebServiceClient>(new PlatformServicesServiceReference.DeployWebServiceClient(), client =>
            {
                content = client.GetClientEnvironnmentApplicationLicense(environmentId, applicationId);
            });

            // content stays an empty string unless the client callback assigns it.
            return content;
        }

        public bool IsOnline()
        {
            return Configuration.IsOnline.Value;
        }

        /// <summary>
        /// Same shape as CheckApplicationInLicense: only a code-123 HandledException is folded into
        /// the Response, and other codes are rethrown.
        /// </summary>
        public Response<bool> CheckApplicationHasNoOfUsersLimit(Guid domainId, Guid applicationId, string licenseKey)
        {
            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];
            if (lm == null)
                throw new HandledException("License cannot be read!");

            bool check = false;
            HandledException ex = null;

            if (lm.License != null && lm.License.IsValid == false)
            {
                return new Response<bool>()
                {
                    Data = check,
                    Exception = new HandledException("Invalid license!", 123)
                };
            }

            try
            {
                check = lm.CheckApplicationHasNoOfUsersLimit(domainId.ToString(), applicationId.ToString());
            }
            catch (HandledException e)
            {
                if (e.Code != 123)
                    throw;
                ex = e;
            }

            return new Response<bool>()
            {
                Data = check,
                Exception = ex
            };
        }

        public SyncLicenseData GetEnvironmentLicense(Guid environmentId)
        {
            return LicenseManager.GetEnvironmentLicense(environmentId.ToString());
        }

        /// <summary>
        /// Data holds either the limit value or an error code, so callers must check Exception to
        /// tell them apart. For example, Data 150 may be a real limit or the missing-license code.
        /// </summary>
        public Response<int> GetLimitNumber(Guid domainId, Guid applicationId, string limitCode, string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(limitCode))
                throw new HandledException("Invalid limit code!");
            var applicationStr = applicationId == Guid.Empty ? string.Empty : applicationId.ToString();
            var response = new Response<int>();

            if (!LicenseManager.licensesManagers.ContainsKey(licenseKey.ToLower()) || LicenseManager.licensesManagers[licenseKey.ToLower()].License == null)
            {
                response.Data = fileNotFoundExceptionCode;
                response.Exception = new HandledException("License cannot be read!");
                return response;
            }

            var lm = LicenseManager.licensesManagers[licenseKey.ToLower()];
            if (lm.License != null && lm.License.IsValid == false)
            {
                return new Response<int>()
                {
                    Data = 123,
                    Exception = new HandledException("Invalid license!", 123)
                };
            }

            try
            {
                // Watching is paused here even though this call only reads a limit, using the same
                // pattern as the methods that write.
                LicenseStore.Instance.DisableWatching();
                
                response.Data = lm.GetLimitNumber(domainId.ToString(), applicationStr, limitCode);
            }
            catch (HandledException ex)
            {
                response.Data = ex.Code;
                response.Exception = ex;
            }
            finally
            {
                LicenseStore.Instance.EnableWatching();
            }
            return response;
        }

        #endregion
    }
}
