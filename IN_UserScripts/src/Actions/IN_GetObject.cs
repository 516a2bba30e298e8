using System.Collections.Generic;
using UI.BusinessLogic;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script helper that resolves a tree path to an item or its location.
    /// </summary>
    [ExposeToScripting("Path-to-object helper.")]
    public class IN_GetObject : IN_UserScripts.Data.Base.ScriptableObject
    {
        /// <summary>
        /// Finds a data item given its path
        /// </summary>
        [ScriptableMethod("Finds a data item given its path")]
        public IN_UserScripts.Data.Base.IN_Data FindData(string path)
        {
            // An unknown path gives a null cubby and so a null result.
            var cubby = ScriptableObject.FindCubby(path);
            IN_UserScripts.Data.Base.IN_Data data = null;
            if (cubby != null)
                data = ObjectFactory.Wrap(cubby.GetToy().GetViewModel(null));
            return data;
        }

        /// <summary>
        /// Finds a data item given its path and returns it as a list
        /// </summary>
        [ScriptableMethod("Finds a data item given its path and returns it as a list")]
        public List<IN_UserScripts.Data.Base.IN_Data> FindDataAsList(string path)
        {
            // The list always holds exactly one entry, which is null when the path is not found.
            return new List<IN_UserScripts.Data.Base.IN_Data>() { FindData(path) };
        }

        /// <summary>
        /// Finds a data item's location object given its path
        /// </summary>
        [ScriptableMethod("Finds a data item's location object given its path")]
        public IN_UserScripts.Data.Base.IN_DataLocation FindDataLocation(string path)
        {
            // Returns the location wrapper for the cubby itself rather than for the toy it holds.
            var cubby = ScriptableObject.FindCubby(path);
            IN_UserScripts.Data.Base.IN_DataLocation data = null;
            if (cubby != null)
                data = ObjectFactory.Wrap(cubby.GetViewModel(null));
            return data;
        }

        /// <summary>
        /// Finds a data item's location object given its path and returns it as a list
        /// </summary>
        [ScriptableMethod("Finds a data item's location object given its path and returns it as a list")]
        public List<IN_UserScripts.Data.Base.IN_DataLocation> FindDataLocationAsList(string path)
        {
            // The list always holds exactly one entry, which is null when the path is not found.
            return new List<IN_UserScripts.Data.Base.IN_DataLocation>() { FindDataLocation(path) };
        }
   }
}
