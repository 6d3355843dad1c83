/*
 * Keeps one process-wide registry of interceptor objects, each keyed by the interface it is
 * requested through. Initialize runs once. It gathers assemblies from an explicit list, a list of
 * files, a DLL scan of the application folder or the AppDomain, and creates every IInterceptor
 * type marked with DependencySignalAttribute. The Solve methods call Initialize with defaults
 * before their lookup, so any custom Initialize call must come first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace SELDANOR.Common.Interceptors
{
    public class MultiServiceLocator
    {
        private static MultiServiceLocator instance;
        private bool isInitialized;
        private static readonly object syncRoot = new object();

        public Dictionary<Type, List<IInterceptor>> Interceptors { get; private set; }

        private MultiServiceLocator()
        {
        }

        public static MultiServiceLocator Instance
        {
            // Created on first access; the private constructor makes this the only instance.
            get { lock (syncRoot) { return instance ?? (instance = new MultiServiceLocator()); } }
        }

        public void Initialize(Assembly[] assemblies = null, string mustStartWith = null, bool loadFromDisk = true, string[] files = null)
        {
            lock (syncRoot)
            {
            if (this.isInitialized)
            {
                return;
            }

            // Set before scanning, so later calls return at once without retrying, even when
            // scanning threw.
            this.isInitialized = true;

            if (assemblies == null)
            {
                if (loadFromDisk)
                {
                    if (files == null)
                    {
                        // mustStartWith serves as a file-name prefix here and as an assembly-name
                        // prefix below.
                        string filterMask = (mustStartWith ?? string.Empty) + "*.dll";
                        string p = null;

                        // With an HTTP context the DLLs are looked for in the bin folder under the
                        // base directory; otherwise they are looked for beside the entry assembly.
                        if (HttpContext.Current != null)
                        {
                            p = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
                        }
                        else
                        {
                            // Without an entry assembly (e.g. under a test runner) the base directory is used.
                            p = Assembly.GetEntryAssembly() != null ? new FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName : AppDomain.CurrentDomain.BaseDirectory;
                        }

                        files = Directory.GetFiles(p, filterMask, SearchOption.TopDirectoryOnly);
                    }

                    List<Assembly> l = null;

                    foreach (var file in files)
                    {
                        var a = Assembly.LoadFrom(file);

                        if (l == null)
                        {
                            l = new List<Assembly>();
                        }

                        l.Add(a);
                    }

                    // An empty file list leaves assemblies null, and Initialize returns with
                    // nothing registered.
                    if (l != null)
                    {
                        assemblies = l.ToArray();
                    }
                }
                else
                {
                    assemblies = AppDomain.CurrentDomain.GetAssemblies();
                }
            }

            if (assemblies == null)
            {
                return;
            }

            string[] excludedNamespaces = { "System" };
            var foundAssemblies = new List<Assembly>();

            foreach (var item in assemblies)
            {
                if (string.IsNullOrWhiteSpace(mustStartWith) || item.FullName.StartsWith(mustStartWith))
                {
                    if (!excludedNamespaces.Any(el => item.FullName.StartsWith(el + ".")))
                    {
                        foundAssemblies.Add(item);
                    }
                }
            }

            List<Type> handlingClasses = null;

            foreach (var assembly in foundAssemblies)
            {
                // GetInterfaces includes inherited interfaces, so a type that implements an
                // interface derived from IInterceptor qualifies. A type that cannot be loaded
                // makes GetTypes throw ReflectionTypeLoadException.
                var h = assembly.GetTypes().Where(p => p.GetInterfaces().Contains(typeof(IInterceptor)) && p.GetCustomAttributes(typeof(DependencySignalAttribute), true).Any()).ToList();

                if (h.Any())
                {
                    if (handlingClasses == null)
                    {
                        handlingClasses = new List<Type>();
                    }

                    handlingClasses.AddRange(h);
                }
            }

            if (handlingClasses != null && handlingClasses.Any())
            {
                foreach (var item in handlingClasses)
                {
                    var constructor = item.GetConstructors().FirstOrDefault();

                    if (constructor != null)
                    {
                        // The first public constructor is invoked with no arguments, so it must be
                        // parameterless.
                        var i = (IInterceptor)constructor.Invoke(null);
                        Instance.RegisterInterceptor(i);
                    }
                }
            }
            }
        }

        public void RegisterInterceptor(IInterceptor interceptor)
        {
            if (Interceptors == null)
            {
                Interceptors = new Dictionary<Type, List<IInterceptor>>();
            }

            // The key is the type's first interface that itself extends IInterceptor, matched by
            // full name; a class implementing only IInterceptor finds no key and is dropped.
            var handlingInterface = interceptor.GetType().GetInterfaces().FirstOrDefault(el => el.GetInterfaces().Any(i => (i.FullName == typeof(IInterceptor).FullName)));

            if (handlingInterface == null)
            {
                return;
            }

            if (!Interceptors.ContainsKey(handlingInterface))
            {
                Interceptors.Add(handlingInterface, new List<IInterceptor>());
            }

            // The same instance, compared by Equals, is stored once, but separate instances of one
            // class are all kept.
            if (!Interceptors[handlingInterface].Contains(interceptor))
            {
                Interceptors[handlingInterface].Add(interceptor);
            }
        }

        public IEnumerable<T> SolveInterceptors<T>() where T : IInterceptor
        {
            Initialize();

            if (Interceptors == null || !Interceptors.Any())
            {
                return null;
            }

            var type = typeof(T);

            // The lookup uses the exact type, so T must be the derived interface used as the key.
            // Asking for IInterceptor or for a concrete class gives null, not an empty sequence.
            if (!Interceptors.ContainsKey(type))
            {
                return null;
            }

            return Interceptors[type].Cast<T>();
        }

        public T SolveInterceptor<T>() where T : IInterceptor
        {
            Initialize();

            if (Interceptors == null || !Interceptors.Any())
            {
                return default(T);
            }

            var type = typeof(T);

            if (!Interceptors.ContainsKey(type) || Interceptors[type] == null)
            {
                return default(T);
            }

            return (T)Interceptors[type].FirstOrDefault();
        }
    }
}
