/*
 * Turns a name given by a script into a new concrete ConstructionBehavior subclass instance, then
 * wraps it with the facade and the settings view-model type argument. The candidate types are
 * gathered once per closed generic type, because each type argument gets its own copy of a static
 * field in a generic class. GetBehavior does the lookup and construction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a construction behavior ({IN_ConstructionBehavior}).
    /// </summary>
    [ExposeToScripting("Creates a behavior object")]
    public class IN_CreateConstructionBehavior<TConstructionBehaviorSettingsVm> where TConstructionBehaviorSettingsVm : IConstructionBehaviorSettingsViewModel
    {
        private static readonly List<Type> _constructionBehaviors = typeof(ConstructionBehavior).Assembly.GetTypes()
            .Where(type => typeof(ConstructionBehavior).IsAssignableFrom(type) && !type.IsAbstract).ToList();

        /// <summary>
        /// Creates a construction behavior.
        /// </summary>
        /// <param name="facade">The building facade.</param>
        /// <param name="behavior">The behavior.</param>
        /// <returns></returns>
        [ScriptableMethod("Creates a behavior for a construction.")]
        public IN_ConstructionBehavior<TConstructionBehaviorSettingsVm> CreateBehavior(IFacade facade, string behavior)
        {
            // For a blank or unmatched name, GetBehavior returns null, and that null is what
            // reaches Wrap.
            return GetBehavior(behavior).Wrap<TConstructionBehaviorSettingsVm>(facade);
        }

        public static ConstructionBehavior GetBehavior(string behavior)
        {
            if (string.IsNullOrWhiteSpace(behavior))
                return null;
            // The match is a case-sensitive substring test on the type name. If a short fragment
            // appears in several type names, whichever type comes first in assembly order is
            // chosen.
            var behaviorType = _constructionBehaviors.FirstOrDefault(b => b.Name.Contains(behavior));
            if (behaviorType == null)
                return null;
            return Activator.CreateInstance(behaviorType) as ConstructionBehavior;
        }
    }
}
