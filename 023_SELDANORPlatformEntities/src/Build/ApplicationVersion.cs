/*
 * A numbered version of an application build, holding the version text, the creating user, the
 * date, the stage, visibility flags and its components.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Build
{
    public class ApplicationVersion
    {
        public int Id { get; set; }

        public String Version { get; set; }

        public int ApplicationBuildId { get; set; }

        public Security.User User { get; set; }

        public DateTime DateCreated { get; set; }

        public List<Component> Components { get; set; }

        public Guid StageId { get; set; }

        public bool IsPublic { get; set; }

        public bool CanChangeScope { get; set; }

        public String Description { get; set; }

        public ApplicationVersion() { }

        /// <summary>
        /// Sets only Id; every other member keeps its default, for example a null Components list.
        /// </summary>
        public ApplicationVersion(int id)
        {
            this.Id = id;
        }
    }
}
