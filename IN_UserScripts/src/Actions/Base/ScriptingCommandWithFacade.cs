/*
 * Wraps a typed command behind a scriptable object. Run asks the subclass to build the wrapped
 * command through OnGetCommandFromThis, keeps it in _command and runs it synchronously through
 * ScriptableObject. It then lets the subclass copy results back. SetThisFromCommand goes the other
 * way: it takes an existing command, hands its Facade to ScriptableObject.SetFacade and lets the
 * subclass copy the command's data in. Success, exception and error message are read from
 * whichever command was stored last.
 */
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions.Base
{
    public abstract class ScriptingCommandWithFacade<TWrappedCommand> :
        ScriptableCommand, 
        IScriptingCommand
        where TWrappedCommand : class, ICommandBase
    {
        protected TWrappedCommand? _command;

        protected abstract TWrappedCommand? OnGetCommandFromThis();
        /// <summary>
        /// Gives the path of every cubby view model on the current facade, keeping only cubbies
        /// that pass the filter when one is given. It gives an empty list when no facade is set.
        /// </summary>
        protected static IEnumerable<string> GetAllCubbyPaths(Func<Cubby, bool> filter = null)
        {
            List<string> result = new();
            if (ScriptableObject.CurrentFacade == null)
            {
                return result;
            }

            if (filter == null)
            {
                result.AddRange(ScriptableObject.CurrentFacade.AllCubbyViewModels.Select(entity => entity.Cubby.GetPath()));
                return result;
            }

            result.AddRange(ScriptableObject.CurrentFacade.AllCubbyViewModels.Where(vm => filter(vm.Cubby)).Select(entity => entity.Cubby.GetPath()));
            return result;
        }
        public ICommandBase GetCommandFromThis()
        {
            var cmd = OnGetCommandFromThis();
            _command = cmd;
            return _command;
        }

        public void SetThisFromCommand(ICommandBase cmd)
        {
            // A command of a different type becomes null, so SetFacade then receives a null facade
            // and the subclass hook receives null.
            _command = cmd as TWrappedCommand;

            Data.Base.ScriptableObject.SetFacade(_command?.Facade, null);
            OnSetThisFromCommand(_command);
        }

        protected virtual void OnSetThisFromCommand(TWrappedCommand cmd)
        {
            //sets the data from the wrapped command
        }
        [Run("Execute command. Returns true if executed successfully")]
        public override bool Run()
        {
            var cmd = GetCommandFromThis();

            ExposeToScripting? attr = GetType().GetCustomAttribute<ExposeToScripting>();

            ScriptableObject.ScriptLogger.Log($"'{attr?.Description}' Begin {System.DateTime.Now.ToString()}");
            try
            {
                // An exception here skips HarvestResults and the End log and is only logged, not
                // rethrown. The return value then comes from the command's LastResult.
                ScriptableObject.RunSync(cmd);
                this.HarvestResults();

                ScriptableObject.ScriptLogger.Log($"'{attr?.Description}' End {System.DateTime.Now.ToString()}");
            }
            catch (Exception ex)
            {
                ScriptableObject.ScriptLogger.Log($"Unable to execute '{attr?.Description}': {ex.Message}");
            }

            return ExecutedSuccessfully;
        }

        protected virtual void HarvestResults()
        {
            //Do something to get results back into the scripting object
        }

        /// <summary>
        /// This is false before any command is stored, after disposal, or when LastResult is null.
        /// </summary>
        public override bool ExecutedSuccessfully => _command?.LastResult ?? false;
        public override Exception Exception => _command?.LastException;

        public override string ErrorMessage => _command?.LastException?.Message;
        protected override void OnDispose()
        {
            // Clearing _command after disposing it makes the status properties report no result
            // and no exception.
            _command?.Dispose();
            _command = null;
            base.OnDispose();
        }
    }
}
