// Stand-in part of System.AddIn (.NET Framework MAF): loads pipeline segment assemblies from the folders under a
// pipeline root, so that each assembly identity is loaded only once in the process.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.AddIn.Hosting
{
    internal static class PipelineLoader
    {
        internal const string Contracts = "Contracts";
        internal const string AddInViews = "AddInViews";
        internal const string AddInSideAdapters = "AddInSideAdapters";
        internal const string HostSideAdapters = "HostSideAdapters";
        internal const string AddIns = "AddIns";

        private static readonly List<string> ProbeDirs = new List<string>();
        // Mono crashes when two threads read assembly names from files at once, as stores scanned side by side do.
        private static readonly object NameReadLock = new object();

        static PipelineLoader()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        /// <summary>Adds a folder to the folders searched for the dependencies of segment assemblies.</summary>
        internal static void AddProbeDir(string dir)
        {
            lock (ProbeDirs)
            {
                if (Directory.Exists(dir) && !ProbeDirs.Contains(dir, StringComparer.OrdinalIgnoreCase))
                    ProbeDirs.Add(dir);
            }
        }

        /// <summary>All types of the .NET assemblies in a folder; files that are not .NET assemblies are skipped.</summary>
        internal static List<Type> TypesIn(string dir, List<string> warnings)
        {
            var types = new List<Type>();
            if (!Directory.Exists(dir))
            {
                warnings.Add("Pipeline folder missing: " + dir);
                return types;
            }
            AddProbeDir(dir);
            foreach (var file in Directory.GetFiles(dir, "*.dll"))
            {
                Assembly asm;
                try
                {
                    asm = Load(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    warnings.Add("Could not load " + file + ": " + ex.Message);
                    continue;
                }
                try
                {
                    types.AddRange(asm.GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types.AddRange(ex.Types.Where(t => t != null));
                    warnings.Add("Not all types of " + file + " could be loaded: " + ex.LoaderExceptions.FirstOrDefault()?.Message);
                }
            }
            return types;
        }

        /// <summary>
        /// Returns the already loaded assembly of the same name, else the one the host binds by name
        /// (its own folder), else loads the file; so the host and the pipeline share one copy.
        /// </summary>
        internal static Assembly Load(string path)
        {
            AssemblyName name;
            lock (NameReadLock)
                name = AssemblyName.GetAssemblyName(path);
            var loaded = FindLoaded(name.Name);
            if (loaded != null)
                return loaded;
            try
            {
                return Assembly.Load(name);
            }
            catch (IOException)
            {
                return Assembly.LoadFrom(path);
            }
        }

        private static Assembly FindLoaded(string simpleName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase));
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var simpleName = new AssemblyName(args.Name).Name;
            var loaded = FindLoaded(simpleName);
            if (loaded != null)
                return loaded;
            string[] dirs;
            lock (ProbeDirs)
                dirs = ProbeDirs.ToArray();
            foreach (var dir in dirs)
            {
                var file = Path.Combine(dir, simpleName + ".dll");
                if (File.Exists(file))
                    return Assembly.LoadFrom(file);
            }
            return null;
        }
    }
}
