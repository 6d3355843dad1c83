/*
 * An Entity Framework context for the tasks model, exposing one DbSet per mapped entity type and
 * four methods that call database functions. A caller creates the context, queries or changes the
 * sets, or calls a Get method that returns typed rows. The model is never built by convention from
 * these classes. It comes from the mapping named in the connection string, so the entity classes
 * and that mapping must stay in step.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;

namespace SELDANOR.Tasks.DAL
{
    public class TasksModelEntities : DbContext
    {
        /// <summary>
        /// "name=TasksModelEntities" makes Entity Framework look up a connection string with that
        /// name in the application configuration. If no such entry exists, the context throws
        /// instead of creating a database by convention.
        /// </summary>
        public TasksModelEntities()
            : base("name=TasksModelEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops code-first model building. If the connection string does not
            // point at mapping metadata, the failure surfaces here rather than as a silently wrong
            // model.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Virtual sets and navigation properties let Entity Framework substitute its own
        /// implementations, for example mocks in tests or proxies at runtime.
        /// </summary>
        public virtual DbSet<Column> Columns { get; set; }
        public virtual DbSet<DatabaseCall> DatabaseCalls { get; set; }
        public virtual DbSet<DatabaseCallOperationsDetail> DatabaseCallOperationsDetails { get; set; }
        public virtual DbSet<DataSourceTargetType> DataSourceTargetTypes { get; set; }
        public virtual DbSet<EmailOperation> EmailOperations { get; set; }
        public virtual DbSet<Email> Emails { get; set; }
        public virtual DbSet<Export> Exports { get; set; }
        public virtual DbSet<ExportParameter> ExportParameters { get; set; }
        public virtual DbSet<FileColumn> FileColumns { get; set; }
        public virtual DbSet<File> Files { get; set; }
        public virtual DbSet<FileSetting> FileSettings { get; set; }
        public virtual DbSet<FileType> FileTypes { get; set; }
        public virtual DbSet<Ftp> Ftps { get; set; }
        public virtual DbSet<FtpHostType> FtpHostTypes { get; set; }
        public virtual DbSet<HttpCall> HttpCalls { get; set; }
        public virtual DbSet<HttpCallParameter> HttpCallParameters { get; set; }
        public virtual DbSet<HttpMethodsType> HttpMethodsTypes { get; set; }
        public virtual DbSet<Import> Imports { get; set; }
        public virtual DbSet<OperationFile> OperationFiles { get; set; }
        public virtual DbSet<Operation> Operations { get; set; }
        public virtual DbSet<OperationSetting> OperationSettings { get; set; }
        public virtual DbSet<OperationsType> OperationsTypes { get; set; }
        public virtual DbSet<Parameter> Parameters { get; set; }
        public virtual DbSet<ParametersType> ParametersTypes { get; set; }
        public virtual DbSet<Provider> Providers { get; set; }
        public virtual DbSet<QueryType> QueryTypes { get; set; }
        public virtual DbSet<Record> Records { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<SourcePathType> SourcePathTypes { get; set; }
        public virtual DbSet<TaskParameter> TaskParameters { get; set; }
        public virtual DbSet<Task> Tasks { get; set; }
        public virtual DbSet<TemplateRecord> TemplateRecords { get; set; }
        public virtual DbSet<Template> Templates { get; set; }

        /// <summary>
        /// Runs the "GetDatabaseCall" function import and materialises each row as
        /// GetDatabaseCall_Result. The returned ObjectResult can be enumerated only once, so
        /// callers that need the rows again should copy them to a list.
        /// </summary>
        public virtual ObjectResult<GetDatabaseCall_Result> GetDatabaseCall(Nullable<System.Guid> itemId, Nullable<bool> isOperationId)
        {
            // A null argument still produces a parameter, typed as Guid with a null value. For
            // example, GetDatabaseCall(null, true) sends itemId as a typed null, so the function
            // always receives both named parameters.
            var itemIdParameter = itemId.HasValue ?
                new ObjectParameter("itemId", itemId) :
                new ObjectParameter("itemId", typeof(System.Guid));
    
            var isOperationIdParameter = isOperationId.HasValue ?
                new ObjectParameter("isOperationId", isOperationId) :
                new ObjectParameter("isOperationId", typeof(bool));
    
            // The parameter names must match the function import's parameter names exactly, or the
            // call fails.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetDatabaseCall_Result>("GetDatabaseCall", itemIdParameter, isOperationIdParameter);
        }
    
        /// <summary>
        /// Same pattern as GetDatabaseCall with a single operationId argument. A null id becomes a
        /// Guid-typed null parameter, not an omitted one.
        /// </summary>
        public virtual ObjectResult<GetEmail_Result> GetEmail(Nullable<System.Guid> operationId)
        {
            var operationIdParameter = operationId.HasValue ?
                new ObjectParameter("operationId", operationId) :
                new ObjectParameter("operationId", typeof(System.Guid));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetEmail_Result>("GetEmail", operationIdParameter);
        }
    
        /// <summary>
        /// Calls "GetHttpCall" for one operation id. The rows are streamed lazily and can be
        /// enumerated only once.
        /// </summary>
        public virtual ObjectResult<GetHttpCall_Result> GetHttpCall(Nullable<System.Guid> operationId)
        {
            var operationIdParameter = operationId.HasValue ?
                new ObjectParameter("operationId", operationId) :
                new ObjectParameter("operationId", typeof(System.Guid));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetHttpCall_Result>("GetHttpCall", operationIdParameter);
        }
    
        /// <summary>
        /// Runs "GetTaskOperations" for a task id. As with the other wrappers, a null taskId is
        /// passed as a typed null, and whatever the function returns for it comes back as rows.
        /// </summary>
        public virtual ObjectResult<GetTaskOperations_Result> GetTaskOperations(Nullable<System.Guid> taskId)
        {
            var taskIdParameter = taskId.HasValue ?
                new ObjectParameter("taskId", taskId) :
                new ObjectParameter("taskId", typeof(System.Guid));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetTaskOperations_Result>("GetTaskOperations", taskIdParameter);
        }
    
    }
}
