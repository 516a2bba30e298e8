// Stand-in for System.AddIn.Hosting.AddInStore (.NET Framework MAF): finds add-ins by the pipeline attributes in the
// segment folders under a pipeline root (Contracts, AddInViews, AddInSideAdapters, HostSideAdapters, AddIns\<name>).
// No cache file is written; every call scans the folders.
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.AddIn.Hosting
{
    public static class AddInStore
    {
        /// <summary>Scans the pipeline; returns the warnings met (missing folders, assemblies that do not load).</summary>
        public static string[] Rebuild(string pipelineRootFolderPath)
        {
            var warnings = new List<string>();
            Scan(pipelineRootFolderPath, null, warnings);
            return warnings.ToArray();
        }

        /// <summary>Every add-in that a complete pipeline joins to the given host view.</summary>
        public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath)
        {
            if (hostViewOfAddIn == null)
                throw new ArgumentNullException(nameof(hostViewOfAddIn));
            // FindAddIns in MAF reads only the store files that Rebuild or Update wrote, so
            // add-ins copied into the folders after the last update are not found until the store
            // is updated again; this stub scans the folders on each call, so it finds them without
            // a Rebuild first.
            return new Collection<AddInToken>(Scan(pipelineRootFolderPath, hostViewOfAddIn, new List<string>()));
        }

        private static List<AddInToken> Scan(string root, Type hostView, List<string> warnings)
        {
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                throw new DirectoryNotFoundException("Pipeline root not found: " + root);

            var contracts = PipelineLoader.TypesIn(Path.Combine(root, PipelineLoader.Contracts), warnings)
                .Where(t => t.IsInterface && t.IsDefined(typeof(AddInContractAttribute), false)).ToList();
            var views = PipelineLoader.TypesIn(Path.Combine(root, PipelineLoader.AddInViews), warnings)
                .Where(t => t.IsDefined(typeof(AddInBaseAttribute), false)).ToList();
            var addInAdapters = PipelineLoader.TypesIn(Path.Combine(root, PipelineLoader.AddInSideAdapters), warnings)
                .Where(t => !t.IsAbstract && t.IsDefined(typeof(AddInAdapterAttribute), false)).ToList();
            var hostAdapters = PipelineLoader.TypesIn(Path.Combine(root, PipelineLoader.HostSideAdapters), warnings)
                .Where(t => !t.IsAbstract && t.IsDefined(typeof(HostAdapterAttribute), false)).ToList();

            var addIns = new List<Type>();
            var addInsDir = Path.Combine(root, PipelineLoader.AddIns);
            if (Directory.Exists(addInsDir))
            {
                foreach (var dir in Directory.GetDirectories(addInsDir))
                    addIns.AddRange(PipelineLoader.TypesIn(dir, warnings)
                        .Where(t => !t.IsAbstract && t.IsDefined(typeof(AddInAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null));
            }
            else
            {
                warnings.Add("Pipeline folder missing: " + addInsDir);
            }

            var tokens = new List<AddInToken>();
            foreach (var hostAdapter in hostAdapters)
            {
                if (hostView != null && !hostView.IsAssignableFrom(hostAdapter))
                    continue;
                var contract = SingleParameter(hostAdapter, t => contracts.Contains(t));
                if (contract == null)
                    continue;
                foreach (var addInAdapter in addInAdapters.Where(a => contract.IsAssignableFrom(a)))
                {
                    var view = SingleParameter(addInAdapter, t => views.Contains(t));
                    if (view == null)
                        continue;
                    foreach (var addIn in addIns.Where(a => view.IsAssignableFrom(a)))
                        tokens.Add(new AddInToken(addIn, addInAdapter, view, contract, hostAdapter));
                }
            }
            return tokens;
        }

        /// <summary>The parameter type of the type's one-parameter public constructor that matches, or null.</summary>
        private static Type SingleParameter(Type type, Func<Type, bool> match)
        {
            return type.GetConstructors()
                .Select(c => c.GetParameters())
                .Where(p => p.Length == 1 && match(p[0].ParameterType))
                .Select(p => p[0].ParameterType)
                .FirstOrDefault();
        }
    }
}
