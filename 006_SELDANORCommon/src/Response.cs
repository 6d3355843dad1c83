/*
 * Wraps a call result for data-contract serialization, carrying either Data or a HandledException,
 * plus an optional RedirectUrl.
 */
using System;
using System.Runtime.Serialization;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Common
{
    [DataContract]
    public class Response<T>
    {
        public Response()
        {
        }

        public Response(T data)
        {
            Data = data;
        }

        public Response(HandledException exception)
        {
            Exception = exception;
        }

        public Response(Exception exception)
        {
            // A null exception still yields a HandledException, built from the message of a new
            // parameterless Exception. The second argument then holds null because of the
            // null-conditional call.
            Exception = new HandledException((exception ?? new Exception()).Message, new object[] { exception?.GetAllMessages() });
        }

        [DataMember]
        public T Data { get; set; }

        [DataMember]
        public HandledException Exception { get; set; }

        [DataMember]
        public string RedirectUrl { get; set; }
    }
}
