using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Sets and retrieves the data context for the current thread.
    /// </summary>
    [ExposeToScripting(Description = "Gets/sets the current thread's data context.")]
    public class IN_Context : ScriptableObject
    {
        /// <summary>
        /// Retrieves the data context for the current thread. 
        /// </summary>
        [ScriptableMethod("Retrieves the data context for the current thread.")]
        public object Get()
        {
            // Returned as object so a script can hand it back to Set unchanged.
            return Facade;
        }

        /// <summary>
        /// Sets the data context for the current thread.
        /// </summary>
        /// <param name="data">The facade to set for the current thread.</param>
        /// <returns>True on success, false otherwise.</returns>
        [ScriptableMethod("Sets the data context for the current thread.")]
        public bool Set(object data)
        {
            // Anything that is not a facade, including null, is rejected without changing the
            // context.
            if (data is IFacade facade)
            {
                // Setting the facade already in use is treated as success without resetting it.
                if (facade == Facade)
                {
                    return true;
                }

                ScriptableObject.SetFacade(facade);
                return true;
            }

            return false;
        }
    }
}
