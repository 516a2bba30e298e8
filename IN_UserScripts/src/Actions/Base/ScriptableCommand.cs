/*
 * Abstract base for script-exposed commands. Subclasses implement Run, which reports success as a
 * bool, and may set the success flag, exception and error message for scripts to read.
 */
using IN_UserScripts.Data.Base;
using System;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions.Base
{
    public abstract class ScriptableCommand : ScriptableObject
    {
        [Run("Execute command. Returns true if executed successfully")]
        public abstract bool Run();

        public virtual bool ExecutedSuccessfully { get; protected set; } = false;
        public virtual Exception Exception { get; protected set; } = null;
        public virtual string ErrorMessage { get; protected set; } = null;
    }
}
