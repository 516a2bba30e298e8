/*
 * Turns a recorded UI command into Python source text for a script log. InterpretForLog asks the
 * translator for the matching scripting data object, writes a constructor line for it, one
 * assignment per [Input] property formatted by the shaper, and a call to its [Run] method. A
 * running counter numbers the generated variables so successive commands get distinct names, and
 * Reset and DecrementCount restart it or step it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IN_UserScripts.Data;
using GARSALIA.Logging;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Scripting.Base;
using UI.Scripting.Interfaces.Services;
using UI.Scripting.Services;
using UI.Scripting.Shapers;

namespace UI.Scripting.Interpreters
{
	public class PythonInterpreter: GarsaliaLightVmBase, ILanguageInterpreter
	{
		private readonly PythonShaper _shaper = new PythonShaper();
		private readonly IScriptCommandTranslator _translator= new ScriptCommandTranslator();

		public ScriptingLanguages SupportedLanguage => ScriptingLanguages.Python;

		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PythonInterpreter");

		public bool InterpretForLog(ICommandBase command, out string interpretation)
		{
			var dataCommand = _translator.GetScriptingCommand(command);

			if (dataCommand == null)
			{
				// On failure the output is a Python comment line, so it can still be appended to a
				// log, and the counter is left unchanged.
				logger.Error($"No scriptable command found for {command}. Cannot add to log");
				interpretation = $"# {command.Description} - cannot translate\n\n";
				return false;
			}

			var type = dataCommand.GetType();
			// Post-increment: with the counter at 3 the variable is cmd3, the first line reads
			// "cmd3 = TypeName()", and the next command gets cmd4.
			var instanceName = $"cmd{_currentIndex++}";
			interpretation = instanceName + " = " + type.Name + "()";

			//Now to set all of the properties. For right now, we're just using [Input] attributes. Can be easily changed

			foreach (var propertyInfo in dataCommand.GetProperties().Where(m => m.GetCustomAttribute<InputAttribute>() != null))
			{
				var value = propertyInfo.GetValue(dataCommand);
				// Null values are not skipped and still go to the shaper; only non-null values
				// whose type implements ICollection<T> or IList<T> and that hold no items are left
				// out.
				if (value != null)
				{
					var valueType = value.GetType();
					if (IsGenericList(valueType) && !((IEnumerable) value).Cast<object>().Any())
					{
						continue; // if its an empty list, we don't want to enter it in
					}
				}
				var setString = $"{instanceName}.{propertyInfo.Name} = ";
				interpretation += "\n" + _shaper.FormatValue(propertyInfo.GetValue(dataCommand), true, setString);
			}

			// Only the first [Run] method is called; if there is none, no call line and no
			// trailing blank lines are written.
			var methodInfo = dataCommand.GetMethods().FirstOrDefault(m => m.GetCustomAttribute<RunAttribute>() != null);
			if (methodInfo != null)
			{
				interpretation += $"\n{instanceName}.{methodInfo.Name}()\n\n";
			}

			return true;
		}

		/// <summary>
		/// True for any type implementing ICollection&lt;T&gt; or IList&lt;T&gt;, which the emptiness
		/// check above relies on.
		/// </summary>
		public bool IsGenericList(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");

			foreach (var intType in type.GetInterfaces())
			{
				if (intType.IsGenericType)
				{
					if (intType.GetGenericTypeDefinition() == typeof(ICollection<>)
					    || intType.GetGenericTypeDefinition() == typeof(IList<>))
					{
						return true;
					}
				}
			}
			return false;
		}

		private int _currentIndex = 0;

		public void Reset()
		{
			_currentIndex = 0;
		}

		/// <summary>
		/// Undoes one increment, so the next translated command reuses the last cmd number.
		/// </summary>
		public void DecrementCount()
		{
			_currentIndex--;
		}

	}
}
