/*
 * Drives the Projects API consumer classes Client and Sync against a ProjectsApiStub created with
 * token "token-1". The stub serves the lists put in its Data dictionary and records posted bodies
 * in Received under the route name. A Client built with any other token gets a 401, which surfaces
 * as a WebException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using SELDANOR.Projects.API.Consumer;
using SELDANOR.Projects.DM;
using Stubs.ProjectsApi;
using Xunit;
using Client = SELDANOR.Projects.API.Consumer.Client;

namespace SELDANOR.DeployWeb.Tests
{
    // Projects API client (025) against the Projects API stand-in on 127.0.0.1.
    public class ProjectsApiTests
    {
        [Fact]
        public void Client_GetsInvoiceDatesOfTheCifs_AndSyncPostsTheData()
        {
            using (var api = new ProjectsApiStub("token-1"))
            {
                api.Data["Clients"] = new List<JObject> { JObject.FromObject(new { Id = Guid.NewGuid(), Name = "ACME" }) };
                // Of the two rows, the request below asks only for RO2. The expected result is
                // therefore one row with ZiFacturare 20.
                api.Data["InvoiceDates"] = new List<JObject>
                {
                    JObject.FromObject(new { CIF = "RO1", ZiFacturare = 5, DeltaLunaFacturare = 1, IsBPO = 0 }),
                    JObject.FromObject(new { CIF = "RO2", ZiFacturare = 20, DeltaLunaFacturare = 0, IsBPO = 1 })
                };
                var client = new Client(api.Url, Guid.NewGuid(), "token-1");

                Assert.Equal("ACME", client.GetClients()[0].Name);
                var dates = client.GetInvoiceDates(new ClientInvoiceDatesParams
                {
                    EnvironmentClientId = Guid.NewGuid(),
                    CompanyCIFs = new List<UserLicensesInvoiceDates> { new UserLicensesInvoiceDates { CIF = "RO2" } }
                });
                Assert.Single(dates);
                Assert.Equal(20, dates[0].ZiFacturare);

                // Sync is a separate consumer with the same URL and token. Even an empty
                // ProductInstances list produces one post under "Sync/SyncData".
                new Sync(api.Url, Guid.NewGuid(), "token-1").SyncData(new SyncData { ProductInstances = new List<ProductInstance>() });
                Assert.Single(api.Received["Sync/SyncData"]);
            }
        }

        [Fact]
        public void Client_WithWrongToken_IsRefused()
        {
            using (var api = new ProjectsApiStub("token-1"))
            {
                // The token "other" does not match "token-1". The response is cast to
                // HttpWebResponse to read its 401 status.
                var error = Assert.Throws<WebException>(() => new Client(api.Url, Guid.NewGuid(), "other").GetBug("B-1"));
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)error.Response).StatusCode);
            }
        }
    }
}
