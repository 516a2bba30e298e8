/*
 * Deserializes binary streams with a BinaryFormatter whose binder resolves type names through a
 * lazily built, process-wide lookup of the types in loaded assemblies whose names contain
 * "GARSALIA." or "UI.". FindType tries the exact type name first and falls back to the last
 * dot-separated segment of the requested name. The metrology binder special-cases no types of its
 * own.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GARSALIA.Data.Metrology
{
    /// <inheritdoc/>
    public class BinarySerializerMetrology : BinarySerializer
    {
        private static readonly ILogIt _logger = LogItFactory.Instance.GetLogger(nameof(BinarySerializerMetrology));

        private static Dictionary<string, Type> _metrologyTypes;
        private static Dictionary<string, Type> _metrologySlimTypeNames;
        private static List<Assembly> metrologyAssemblies = null;

        /// <summary>
        /// OT_METR the Metrology namespace assemblies.
        /// </summary>
        private static IEnumerable<Assembly> MetrologyAssemblies
        {
            get
            {
                // The list is captured on first access, so assemblies loaded into the domain after
                // that are never scanned.
                return metrologyAssemblies ??=
                    AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => new { a, name = a.GetName().Name })
                        .Where(a => a.name.Contains("GARSALIA.") || a.name.Contains("UI."))
                        .Select(a => a.a)
                        .ToList();
            }
        }

        /// <summary>
        /// Finds the type based on the string name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static Type FindType(string name)
        {
            Type result;
            // MetrologyTypes has to be read before _metrologySlimTypeNames is used, because its
            // getter is what creates and fills both dictionaries.
            if (MetrologyTypes.TryGetValue(name, out result))
            {
                return result;
            }

            // if class was moved to a new namespace, not all class names are the whole string name.

            string slimName = name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last();
            _metrologySlimTypeNames.TryGetValue(slimName, out result);
            return result;
        }

        /// <summary>
        /// OT_METR
        /// </summary>
        private static Dictionary<string, Type> MetrologyTypes
        {
            get
            {
                if (_metrologyTypes == null)
                {
                    _metrologyTypes = new Dictionary<string, Type>();
                    _metrologySlimTypeNames = new Dictionary<string, Type>();
                    foreach (var a in MetrologyAssemblies)
                    {
                        foreach (var t in a.GetTypes())
                        {
                            // Keys are Type.Name, which carries no namespace, so when two scanned
                            // assemblies define a type with the same name, the first one
                            // enumerated wins and later ones are skipped.
                            if (_metrologyTypes.ContainsKey(t.Name) == false)
                            {
                                _metrologyTypes.Add(t.Name, t);
                                _metrologySlimTypeNames.Add(t.Name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last(), t);
                            }
                        }
                    }
                }
                return _metrologyTypes;
            }
        }

        /// <inheritdoc/>
        public override TType Deserialize<TType>(Stream stream)
        {
            var formatter = new BinaryFormatter();
            formatter.SurrogateSelector = new SurrogateSelectorBase();
            // The binder routes every type name read from the stream through FindType; the as cast
            // yields null when the deserialized object is not a TType.
            formatter.Binder = new DeserializationBinderMetrology(FindType);
            return formatter.Deserialize(stream) as TType;
        }
    }

    /// <inheritdoc/>
    public sealed class DeserializationBinderMetrology : DeserializationBinder
    {
        /// <inheritdoc/>
        public DeserializationBinderMetrology(Func<string, Type> findTypeFunc) : base(findTypeFunc) { }

        /// <summary>
        /// Override for additional specific types mappings
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        protected override Type MapSpecificTypes(string assemblyName, string typeName)
        {
            // No assembly or type name is mapped specifically here; the result is always null.
            return null;
        }
    }
}
