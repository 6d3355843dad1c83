/*
 * Join entity linking an int-keyed Server to a Guid-keyed Environment, recording when the link was
 * added.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class ServerEnvironment
    {
        public int Id { get; set; }
        /// <summary>
        /// An int to match Server.Id, while EnvironmentId is a Guid.
        /// </summary>
        public int ServerId { get; set; }
        public System.Guid EnvironmentId { get; set; }
        public System.DateTime DateAdded { get; set; }
    
        public virtual Server Server { get; set; }
        public virtual Environment Environment { get; set; }
    }
}
