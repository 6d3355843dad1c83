/*
 * Each lookup hands its id straight to one repository method and returns that result unchanged.
 * Nothing is cached, checked or converted here, so the repository alone decides what a missing id
 * yields.
 */
using System;
using SELDANOR.Tasks.DAL;
using SELDANOR.Tasks.Model.Entities;

namespace SELDANOR.Tasks
{
    /// <summary>
    /// Reads task and operation definitions from the [Tasks] schema (through the DAL repository) for XmlGenerator.
    /// </summary>
    public class OperationsManager
    {
        /// <summary>
        /// This is created along with the manager, so all calls on one manager instance share this
        /// repository object.
        /// </summary>
        private readonly OperationsRepository repository = new OperationsRepository();

        public Model.Entities.Task GetTask(Guid taskId)
        {
            return repository.GetTask(taskId);
        }

        /// <summary>
        /// isOperationId is passed through untouched, and only the repository decides from it how
        /// itemId is read.
        /// </summary>
        public Model.Entities.DatabaseCall GetDatabaseCall(Guid itemId, bool isOperationId)
        {
            return repository.GetDatabaseCallOperation(itemId, isOperationId);
        }

        public Model.Entities.HttpCall GetHttpCall(Guid operationId)
        {
            return repository.GetHttpCallOperation(operationId);
        }

        public Model.Entities.Email GetEmail(Guid operationId)
        {
            return repository.GetEmailOperation(operationId);
        }

        public Model.Entities.Import GetImport(Guid operationId)
        {
            return repository.GetImport(operationId);
        }

        public Model.Entities.Export GetExport(Guid operationId)
        {
            return repository.GetExport(operationId);
        }

        /// <summary>
        /// Unlike the other lookups, this returns DeleteFilesOperation rather than a Model.Entities
        /// type, and it calls the singular GetDeleteFileOperation.
        /// </summary>
        public DeleteFilesOperation GetDeleteFilesOperation(Guid operationId)
        {
            return repository.GetDeleteFileOperation(operationId);
        }

        public Model.Entities.DatabaseBackup GetDatabaseBackup(Guid operationId)
        {
            return repository.GetDatabaseBackup(operationId);
        }

        /// <summary>
        /// This looks a file up by the file's own id, not by an operation id.
        /// </summary>
        public Model.Entities.File GetFile(Guid fileId)
        {
            return repository.GetFile(fileId);
        }
    }
}
