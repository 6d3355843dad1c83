/*
 * Stand-in for the Visual Studio shell (Microsoft.VisualStudio.Shell, MPF) as SSMS 17 hosts packages. Not the real
 * shell: only the members the SSMS extension calls. The host sites a package with SetSite, which, as in the shell,
 * makes the site the global service provider and calls Initialize.
 */
using System;
using System.ComponentModel.Design;
using Microsoft.Win32;

namespace Microsoft.VisualStudio.Shell
{
    public abstract class Package : IServiceProvider
    {
        private readonly ServiceContainer services = new ServiceContainer();
        private IServiceProvider site;

        /// <summary>The shell's per-user settings root (SSMS 17 keeps it under this key).</summary>
        public RegistryKey UserRegistryRoot => Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\SQL Server Management Studio\14.0");

        public void SetSite(IServiceProvider serviceProvider)
        {
            site = serviceProvider;
            ServiceProvider.GlobalProvider = new ServiceProvider(serviceProvider);
            Initialize();
        }

        protected virtual void Initialize()
        {
            services.AddService(typeof(IMenuCommandService), new OleMenuCommandService(this));
        }

        public object GetService(Type serviceType) => services.GetService(serviceType) ?? site?.GetService(serviceType);
    }

    public class ServiceProvider : IServiceProvider
    {
        private readonly IServiceProvider provider;

        public ServiceProvider(IServiceProvider provider) { this.provider = provider; }

        public static ServiceProvider GlobalProvider { get; internal set; }

        public object GetService(Type serviceType) => provider?.GetService(serviceType);
    }

    public class OleMenuCommandService : MenuCommandService
    {
        public OleMenuCommandService(IServiceProvider serviceProvider) : base(serviceProvider) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PackageRegistrationAttribute : Attribute
    {
        public bool UseManagedResourcesOnly { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstalledProductRegistrationAttribute : Attribute
    {
        public InstalledProductRegistrationAttribute(string productName, string productDetails, string productId) { }
        public int IconResourceID { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideMenuResourceAttribute : Attribute
    {
        public ProvideMenuResourceAttribute(string resourceID, int version) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideAutoLoadAttribute : Attribute
    {
        public ProvideAutoLoadAttribute(string cmdUiContextGuid) { }
    }
}

namespace EnvDTE
{
    // Stand-in for the automation model members the extension reads from the active query window.
    public interface _DTE { _DTE Application { get; } Document ActiveDocument { get; } }
    public interface Document { object Object(string modelKind); }
    public interface TextDocument { TextPoint EndPoint { get; } }
    public interface TextPoint { EditPoint CreateEditPoint(); }
    public interface EditPoint { void Insert(string text); }
}
