using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GARSALIA.Logging;
using UI.Settings.Base;

namespace UI.Shell
{
	/// <summary>
	/// The program's answer when the runtime cannot find an assembly: one of the same name already
	/// loaded or beside the start (another version than the one asked for). One that cannot be had
	/// is logged and, while ExitOnError is set, ends the program; loading a project or settings file
	/// turns it off, so that the load's own catch reports the file instead.
	/// </summary>
	public class AssemblyResolver : IAssemblyResolver
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AssemblyResolver");

		public bool ExitOnError { get; set; }

		public AssemblyResolver()
		{
			AppDomain.CurrentDomain.AssemblyResolve += Resolve;
		}

		private Assembly Resolve(object sender, ResolveEventArgs args)
		{
			var name = new AssemblyName(args.Name).Name;
			var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
			if (loaded != null)
				return loaded;
			var file = Path.Combine(Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location), name + ".dll");
			if (File.Exists(file))
				return Assembly.LoadFrom(file);
			// Translations, pre-built serializers and MathNet's native providers (it probes for them and
			// falls back to its managed code) are optional: the runtime goes on without them.
			if (name.EndsWith(".resources") || name.EndsWith(".XmlSerializers") || name.StartsWith("MathNet.Numerics.Providers."))
				return null;
			logger.Warn("Cannot find assembly " + args.Name);
			if (ExitOnError)
			{
				logger.Fatal("The program ends: assembly " + args.Name + " is missing");
				Environment.Exit(1);
			}
			return null;
		}
	}
}
