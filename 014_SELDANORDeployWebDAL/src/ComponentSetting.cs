/*
 * Name and value pair owned by one Component through ComponentId.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    
    public class ComponentSetting
    {
        public System.Guid Id { get; set; }
        public System.Guid ComponentId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    
        public virtual Component Component { get; set; }
    }
}
