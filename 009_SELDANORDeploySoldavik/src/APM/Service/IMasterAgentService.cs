using SELDANOR.Platform.Entities.Hardware;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SELDANOR.Deploy.Soldavik.APM.Service
{
    /// <summary>
    /// Server contract of MasterAgentService; names, namespace and actions as the client copy in
    /// SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikAPMService.IMasterAgentService.
    /// </summary>
    [ServiceContract(Namespace = "http://www.deploy-vendor.example")]
    public interface IMasterAgentService
    {
        [OperationContract]
        List<ServerHardware> GetServerHardwares(Guid environmentId);
    }
}
