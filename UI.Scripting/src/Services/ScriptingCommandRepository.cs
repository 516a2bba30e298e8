using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Scripting;

namespace UI.Scripting.Services
{
    /// <summary>
    /// The classes a script can create: every public, concrete, non-generic class of the
    /// IN_UserScripts assembly that carries [ExposeToScripting] and has a public parameterless
    /// constructor, keyed by type name (for example "IN_AddFeature"). Collected once. Code
    /// completion lists them; ScriptCommandTranslator finds a command's IN_* class among them.
    /// </summary>
    public static class ScriptingCommandRepository
    {
        private static readonly Lazy<Dictionary<string, Type>> _allCommands =
            new Lazy<Dictionary<string, Type>>(Collect);

        public static Dictionary<string, Type> AllCommands => _allCommands.Value;

        private static Dictionary<string, Type> Collect()
        {
            var result = new Dictionary<string, Type>();
            // Ordered by full name, so when two namespaces hold the same type name the first one
            // in that order is kept.
            foreach (var type in typeof(ScriptableObject).Assembly.GetTypes()
                         .Where(t => t.IsPublic && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                                     && t.GetCustomAttribute<ExposeToScripting>() != null
                                     && t.GetConstructor(Type.EmptyTypes) != null)
                         .OrderBy(t => t.FullName))
            {
                if (!result.ContainsKey(type.Name))
                    result.Add(type.Name, type);
            }
            return result;
        }
    }
}
