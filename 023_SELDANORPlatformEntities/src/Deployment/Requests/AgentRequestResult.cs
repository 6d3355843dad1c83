/*
 * Wraps the outcome of an agent request for data contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    [DataContract]
    public class AgentRequestResult
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized result has Request null.
        /// </summary>
        [IgnoreDataMember]
        public AgentRequest Request { get; set; }
        /// <summary>
        /// True exactly when Exception is null, with no separate stored flag.
        /// </summary>
        [DataMember]
        public bool IsSuccess { get { return Exception == null; } }
        [DataMember]
        public bool IsFinished { get; set; }
        [DataMember]
        public Exception Exception { get; set; }
        public AgentRequestResult(){ }

        public AgentRequestResult(AgentRequest request)
        {
            Request = request;
        }
    }
}
