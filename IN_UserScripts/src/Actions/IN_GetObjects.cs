/*
 * Scripting helper that turns tree cubbies into wrapped script objects. Selected wraps the cubbies
 * in this facade's current selection as locations. FindDataLocationEx and FindDataEx scan every
 * unique descendant cubby of the current facade's root and keep those whose path matches a regular
 * expression. The first returns locations; the second returns the data item held at each match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GARSALIA.Data.Framework;
using UI.BusinessLogic;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting("Selected / Regular Expression helper.")]
    public class IN_GetObjects : IN_UserScripts.Data.Base.ScriptableObject
    {
        /// <summary>
        /// Gets all Selected Data Item's Locations
        /// </summary>
        [ScriptableMethod("Gets all Selected Data Item's Locations")]
        public List<IN_UserScripts.Data.Base.IN_DataLocation> Selected()
        {
            // The result keeps the order of SelectionManager.SelectedCubbies; with nothing
            // selected it is empty.
            var selected = new List<IN_UserScripts.Data.Base.IN_DataLocation>();
            foreach (var c in this.Facade.SelectionManager.SelectedCubbies)
            {
                var d = c.GetViewModel(null).Wrap();
                selected.Add(d);
            }

            return selected;
        }

        /// <summary>
        /// Find data item's locations based on a regular expression
        /// </summary>
        [ScriptableMethod("Find data item's locations based on a regular expression")]
        public List<IN_UserScripts.Data.Base.IN_DataLocation> FindDataLocationEx(string pattern, bool escape=false)
        {
            var found = new List<IN_UserScripts.Data.Base.IN_DataLocation>();
            // With escape true the pattern is matched literally, e.g. "a.b" matches only a real
            // dot. An invalid unescaped pattern throws from the Regex constructor.
            var re = new Regex(escape ? 
                    Regex.Escape(pattern) :
                    pattern);
            // The search starts from ScriptableObject.CurrentFacade, not this.Facade as Selected
            // does.
            var cubbies = ScriptableObject.CurrentFacade.Building.Root.GetUniqueDescendentCubbies().ToList();
            foreach(var c in cubbies)
            {
                // IsMatch is unanchored, so a pattern matches anywhere in the path unless it uses
                // ^ or $.
                if(re.IsMatch(c.GetPath())) {
                    var d = c.GetViewModel(null).Wrap();
                    found.Add(d);
                }
            }
            return found;
        }

        /// <summary>
        /// Find data item's based on a regular expression
        /// </summary>
        [ScriptableMethod("Find data item's based on a regular expression")]
        public List<IN_UserScripts.Data.Base.IN_Data> FindDataEx(string pattern, bool escape = false)
        {
            var found = new List<IN_UserScripts.Data.Base.IN_Data>();
            var re = new Regex(escape ?
                    Regex.Escape(pattern) :
                    pattern);
            var cubbies = ScriptableObject.CurrentFacade.Building.Root.GetUniqueDescendentCubbies().ToList();
            foreach (var c in cubbies)
            {
                if (re.IsMatch(c.GetPath()))
                {
                    var t = c.GetToy().GetViewModel(null);
                    // A cubby whose toy has no view model is skipped, so this list can be shorter
                    // than FindDataLocationEx's for the same pattern.
                    if (t != null)
                    {
                        var d = t.Wrap();
                        found.Add(d);
                    }
                }
            }
            return found;
        }
   }
}
