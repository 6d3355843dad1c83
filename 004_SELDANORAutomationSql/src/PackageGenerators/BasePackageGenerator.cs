/*
 * Base for the package generators: it keeps the options and an optional progress callback in
 * internal fields that subclasses read, and each subclass returns the path of the package it
 * produced.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Automation.Sql.PackageGenerators
{
    public abstract class BasePackageGenerator
    {
        internal Action<Progress> progress;
        internal PackageGenerationOptions options;

        public BasePackageGenerator(PackageGenerationOptions options, Action<Progress> progress = null)
        {
            this.progress = progress;
            this.options = options;
        }

        public abstract string GenerateDatabasePackage(string packageFolderPath, ConnectionData connectionData);
    }
}
