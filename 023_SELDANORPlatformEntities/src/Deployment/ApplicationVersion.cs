/*
 * Identifies an application version by id and name, lists its components, ties it to a stage and
 * flags DACPAC use.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ApplicationVersion
    {
        public int Id { get; set; }
        public List<Component> Components { get; set; }
        public Guid StageId { get; set; }
        public string Name { get; set; }
        public bool UseDacPac { get; set; }
        public Guid ApplicationStageId { get; set; }

        public ApplicationVersion() { }

        /// <summary>
        /// Sets only Id, and Components stays null.
        /// </summary>
        public ApplicationVersion(int id) { this.Id = id; }
    }
}
