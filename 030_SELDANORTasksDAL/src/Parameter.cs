/*
 * Parameter entity with Id, Name, Value, a type and an optional database call, linked to export,
 * HTTP-call and task parameter records; the constructor starts those three collections as empty
 * HashSets. It is a separate type from Model.Entities.Parameter, which OperationsRepository fills
 * from procedure rows.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class Parameter
    {
        public Parameter()
        {
            this.ExportParameters = new HashSet<ExportParameter>();
            this.HttpCallParameters = new HashSet<HttpCallParameter>();
            this.TaskParameters = new HashSet<TaskParameter>();
        }

        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public System.Guid TypeId { get; set; }
        /// <summary>
        /// Nullable, so a parameter can exist without a database call.
        /// </summary>
        public Nullable<System.Guid> DatabaseCallId { get; set; }

        public virtual DatabaseCall DatabaseCall { get; set; }
        public virtual ICollection<ExportParameter> ExportParameters { get; set; }
        public virtual ICollection<HttpCallParameter> HttpCallParameters { get; set; }
        public virtual ParametersType ParametersType { get; set; }
        public virtual ICollection<TaskParameter> TaskParameters { get; set; }
    }
}
