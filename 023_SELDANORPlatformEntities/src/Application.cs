using System;

namespace SELDANOR.Platform.Entities
{
    /// <summary>Base of Build.Application and Deployment.Application: a platform application by id and name.</summary>
    public class Application
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
