/*
 * Declares three operations that each return a Stream: a database package by SQL instance and task
 * id, a package by creation task id, and a file by path.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace SELDANOR.Deploy.Soldavik.Services
{
    /// <summary>
    /// Server contract of StreamService (streamed binding).
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IStreamService
    {
        [OperationContract]
        Stream DownloadDatabasePackage(int sqlInstanceId, Guid taskId);

        [OperationContract]
        Stream GetPackageStream(Guid packageCreationTaskId, string processorUrl = null);

        [OperationContract]
        Stream GetFileStream(string filePath);
    }
}
