/*
 * Identifies an environment and its stage by ids and names.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class Environment
    {
        public Guid Id { get; set; }
        public Guid StageId { get; set; }
        public string Name { get; set; }
        public string StageName { get; set; }
    }
}
