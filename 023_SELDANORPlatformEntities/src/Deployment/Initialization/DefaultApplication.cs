/*
 * Names a default application and lists its initialization components.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment.Initialization
{
    public class DefaultApplication
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<Component> Components { get; set; }
    }
}
