/*
 * Build-side application that adds its components and main VCS connection to the platform
 * Application base.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Build
{
    public class Application : Platform.Entities.Application
    {
        public List<Component> Components { get; set; }

        public VCSConnection MainVCSConnection { get; set; }

        public Application() { }

        /// <summary>
        /// Sets Id and Name, which are members of the base class.
        /// </summary>
        public Application(Guid id, String name)
        {
            this.Id = id;
            this.Name = name;
        }
    }
}
