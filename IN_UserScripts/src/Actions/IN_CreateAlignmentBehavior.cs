/*
 * Turns a name given by a script into a new instance of a concrete AlignmentBehavior subclass. The
 * candidate types are gathered once, from the assembly that declares AlignmentBehavior.
 * CreateBehavior simply forwards to GetBehavior.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create an alignment behavior.
    /// </summary>
    [ExposeToScripting("Creates an alignment behavior object")]
    public class IN_CreateAlignmentBehavior
    {
        private static readonly List<Type> _alignmentBehaviors = typeof(AlignmentBehavior).Assembly.GetTypes()
            .Where(type => typeof(AlignmentBehavior).IsAssignableFrom(type) && !type.IsAbstract).ToList();

        /// <summary>
        /// Creates an alignment behavior.
        /// </summary>
        /// <param name="behavior">The behavior.</param>
        /// <returns></returns>
        [ScriptableMethod("Creates an alignment behavior for an alignment.")]
        public AlignmentBehavior CreateBehavior(string behavior)
        {
            return GetBehavior(behavior);
        }

        internal static AlignmentBehavior GetBehavior(string behavior)
        {
            if (string.IsNullOrWhiteSpace(behavior))
                return null;
            // The match is a case-sensitive substring test on the type name, and the first match
            // in assembly type order wins.
            var behaviorType = _alignmentBehaviors.FirstOrDefault(b => b.Name.Contains(behavior));
            if (behaviorType == null)
                return null;
            // Needs a public parameterless constructor on the matched type.
            return Activator.CreateInstance(behaviorType) as AlignmentBehavior;
        }
    }
}
