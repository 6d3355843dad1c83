/*
 * Build-side component that extends the ProjectBuilder component with package, deploy and ordering
 * data and an optional parent.
 */
using SELDANOR.ProjectBuilder.Entities;
using System;

namespace SELDANOR.Platform.Entities.Build
{
    /// <summary>
    /// The base is written with its namespace because a bare Component at this point would name
    /// this class itself.
    /// </summary>
    public class Component : ProjectBuilder.Entities.Component
    {
        public Guid Id { get; set; }

        public string OutputPath { get; set; }

        public String PackageFilePath { get; set; }

        public String PackageHash { get; set; }

        public BuildResult BuildResult { get; set; }

        public ComponentBuild Build { get; set; }

        public bool IsActive { get; set; }

        public string DeployName { get; set; }

        public string DeployRelativePath { get; set; }

        public int Order { get; set; }

        public Guid? ParentComponentId { get; set; }
    }
}
