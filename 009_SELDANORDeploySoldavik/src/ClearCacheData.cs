/*
 * Serializable data contract pairing a company Guid with a batch Guid for WCF exchange.
 */
using System.Runtime.Serialization;
using System;

namespace SELDANOR.Deploy.Soldavik
{
    [DataContract]
    public class ClearCacheData
    {
        [DataMember]
        public Guid CompanyId { get; set; }

        [DataMember]
        public Guid BatchId { get; set; }
    }
}
