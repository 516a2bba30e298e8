using System;
using System.Collections.Generic;
using System.Linq;
using IN_UserScripts.Actions.Base;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;

namespace UI.Scripting.Services
{
    /// <summary>
    /// Turns a command that ran into the IN_* script command that builds it: the
    /// ScriptingCommandWithFacade&lt;TCmd&gt; whose TCmd is the command's type (or its nearest base
    /// type), newed and filled from the command by SetThisFromCommand. Null when no script command
    /// wraps that type.
    /// </summary>
    public class ScriptCommandTranslator : IScriptCommandTranslator
    {
        /// <summary>
        /// Wrapped command type to script command type. Where several script commands wrap one
        /// type, the first in the repository's order is used.
        /// </summary>
        private static readonly Lazy<Dictionary<Type, Type>> _scriptTypeByCommandType =
            new Lazy<Dictionary<Type, Type>>(Collect);

        public IScriptingCommand GetScriptingCommand(ICommandBase cmd)
        {
            if (cmd == null)
                return null;

            for (var type = cmd.GetType(); type != null; type = type.BaseType)
            {
                if (_scriptTypeByCommandType.Value.TryGetValue(type, out var scriptType))
                {
                    var scriptCommand = (IScriptingCommand)Activator.CreateInstance(scriptType);
                    scriptCommand.SetThisFromCommand(cmd);
                    return scriptCommand;
                }
            }
            return null;
        }

        private static Dictionary<Type, Type> Collect()
        {
            var result = new Dictionary<Type, Type>();
            foreach (var scriptType in ScriptingCommandRepository.AllCommands.Values
                         .Where(t => typeof(IScriptingCommand).IsAssignableFrom(t)))
            {
                for (var b = scriptType.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ScriptingCommandWithFacade<>))
                    {
                        var commandType = b.GetGenericArguments()[0];
                        if (!result.ContainsKey(commandType))
                            result.Add(commandType, scriptType);
                        break;
                    }
                }
            }
            return result;
        }
    }
}
