/*
 * Marks an IInterceptor class for creation and registration by MultiServiceLocator.Initialize;
 * subclasses do not inherit the mark.
 */
using System;

namespace SELDANOR.Common.Interceptors
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class DependencySignalAttribute : Attribute
    {
        public DependencySignalAttribute()
        {
        }
    }
}
