using System;
using log4net;
using SELDANOR.Logger;
using SELDANOR.SAAS.Common;
using Xunit;

namespace SELDANOR.DeployWeb.Tests
{
    // 027 LogAppender: outside a web request it adds user, company, machine and the DEPLOY ids of the config
    // to the log context, then hands the entry on.
    public class LogAppenderTests
    {
        [Fact]
        public void SetData_AddsContextProperties_ThenCallsBeforeLog()
        {
            var companyId = Guid.NewGuid();
            LogItem seen = null;
            var appender = LogAppender.Instance;
            appender.GetUsername = () => "ana";
            appender.GetCompanyId = () => companyId;
            appender.BeforeLog = item => seen = item;

            var entry = new LogItem { Message = "installed" };
            appender.SetData(entry);

            Assert.Same(entry, seen);
            Assert.Equal("ana", LogicalThreadContext.Properties["user"]);
            Assert.Equal(companyId.ToString(), LogicalThreadContext.Properties["companyid"]);
            Assert.Equal(Environment.MachineName, LogicalThreadContext.Properties["server"]);
            Assert.Equal(7, LogicalThreadContext.Properties["serverId"]);
            Assert.Null(LogicalThreadContext.Properties["applicationId"]);
        }
    }
}
