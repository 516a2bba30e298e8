/*
 * Builds code-completion suggestions for script input from the scripting command types and exposes
 * the current suggestions as an observable collection. The constructor reads the command types
 * once and uses reflection to build lookup tables of command names, methods and properties. Each
 * call to CreateCompletionItems clears the collection and asks the language shaper what may follow
 * the given code: a command, a member of a command, or a value for a property. It then fills the
 * collection from the matching table. Value suggestions are computed on each call by invoking the
 * command type's static auto-complete methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using GARSALIA.Logging;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Scripting;
using UI.Injection;
using UI.Scripting.Interfaces;
using UI.Scripting.Interfaces.Services;

namespace UI.Scripting.Services
{
    /// <summary>
    /// Perform code completion. Inline code completion for focused input fields.
    /// </summary>
    public class CodeCompletionService : ObservableCollection<ICodeCompletionItem>
    {
        /// <summary>
        /// Holds the repository's command map as read at construction. Its keys are used for the
        /// value lookup, while the member tables are keyed by the type's Name.
        /// </summary>
        private Dictionary<string, System.Type> _allCommands;
        private List<ICodeCompletionItem> _commandNames;
        private Dictionary<string, List<ICodeCompletionItem>> _valuesForProperty;
        private Dictionary<string, List<ICodeCompletionItem>> _methodsForCommand;
        private Dictionary<string, List<ICodeCompletionItem>> _propertiesForCommand;

        private ILanguageShaper _languageShaper;

        /// <summary>
        /// Processes all Scripting Commands to allow code completion
        /// </summary>
        public CodeCompletionService(ILanguageShaper shaper)
        {
            _languageShaper = shaper;
            _allCommands = ScriptingCommandRepository.AllCommands;
            ProcessCommands();
        }

        /// <summary>
        /// Each item is resolved from the IoC container. The argument index defaults to 0 and is
        /// set otherwise only for value suggestions.
        /// </summary>
        private static ICodeCompletionItem GetCompletionItem(string text, string description, int argIndex = 0)
        {
            var codeCompletionItem = IoC.GetInstance<ICodeCompletionItem>();
            codeCompletionItem.Text = text;
            codeCompletionItem.Description = description;
            codeCompletionItem.ArgumentIndex = argIndex;
            return codeCompletionItem;
        }

        /// <summary>
        /// Populates code completion collections used to complete user input. Taken from scripting commands.
        /// </summary>
        private void ProcessCommands()
        {
            try
            {
                // The tables are rebuilt from scratch, so each one reflects only the commands read
                // in this pass.
                _commandNames = new List<ICodeCompletionItem>();
                _valuesForProperty = new Dictionary<string, List<ICodeCompletionItem>>();
                _methodsForCommand = new Dictionary<string, List<ICodeCompletionItem>>();
                _propertiesForCommand = new Dictionary<string, List<ICodeCompletionItem>>();

                foreach (var cmd in _allCommands.Values)
                {
                    ExposeToScripting attribute = cmd.GetCustomAttribute<ExposeToScripting>();
                    var commmandName = cmd.Name;
                    // Replace strips every "IN_" in the type name, not only a leading one, so a
                    // type IN_Move is offered as Move followed by the shaper's empty-call text.
                    var completionItem = GetCompletionItem(
                        commmandName.Replace("IN_", "") + _languageShaper.EmptyMethod,
                        attribute.Description);
                    _commandNames.Add(completionItem);

                    // Keeps methods marked ScriptableMethod or Run, sorted by name. The
                    // ScriptableMethod description takes precedence when both attributes are
                    // present.
                    var methods =
                        from method in ReflectionHelper.GetMethods(cmd)
                        let scriptableAttribute = method.GetCustomAttribute(typeof(ScriptableMethodAttribute)) as ScriptableMethodAttribute
                        let runAttribute = method.GetCustomAttribute(typeof(RunAttribute)) as RunAttribute
                        where scriptableAttribute != null || runAttribute != null
                        orderby method.Name
                        select GetCompletionItem(method.Name + _languageShaper.EmptyMethod,
                            scriptableAttribute?.Description ?? runAttribute.Description);
                    // Add throws if two command types share a Name, and the catch below then
                    // reports the failure as a parse error.
                    _methodsForCommand.Add(commmandName, methods.ToList());

                    // Keeps properties marked Input or Output that have both a getter and a
                    // setter, sorted by name, with the Input description preferred.
                    var properties =
                        from property in ReflectionHelper.GetProperties(cmd)
                        let inputAttribute = property.GetCustomAttribute(typeof(InputAttribute)) as InputAttribute
                        let outputAttribute = property.GetCustomAttribute(typeof(OutputAttribute)) as OutputAttribute
                        where (inputAttribute != null || outputAttribute != null)
                              && property.CanRead && property.CanWrite
                        orderby property.Name
                        select GetCompletionItem(property.Name,
                            inputAttribute?.Description ?? outputAttribute.Description);
                    _propertiesForCommand.Add(commmandName, properties.ToList());
                }
            }
            catch (System.Exception ex)
            {
                LogItFactory.Instance.GetLogger("AvalonEditExtensions")
                    .Error($"Unable to parse commands", ex);
                // The exception is logged and then rethrown wrapped, so a failure here makes the
                // constructor fail.
                throw new System.Exception($"Unable to parse commands", ex);
            }
        }

        /// <summary>
        /// Given the code, find code completion items
        /// </summary>
        /// <param name="code"></param>
        public void CreateCompletionItems(string code)
        {
            // Clearing first means the collection is empty after the early return for null code or
            // when there are no commands.
            this.Clear();
            if (_allCommands == null || _allCommands.Count == 0 || code == null)
            {
                return;
            }

            var shaper = _languageShaper;

            string cmd = null;
            string propertyMatch = null;
            // The checks run in order and only the first that matches fills the collection:
            // command names first, then members of a known command, then values for a property.
            if (shaper.CommandCouldGoAtEnd(code))
            {
                //If the class name could go at the end, show the instantiable commands
                foreach (var cmdCi in _commandNames)
                {
                    this.Add(cmdCi);
                }
            }
            else if (shaper.MethodOrPropertyCouldGoAtEnd(code, out cmd)
                && _methodsForCommand.ContainsKey(cmd))
            {
                //If an instance of the class was just created, show methods and propeties
                var cmdName = cmd;
                foreach (var methodCi in _methodsForCommand[cmdName])
                {
                    this.Add(methodCi);
                }

                // This indexes without a key check because both member tables are filled for the
                // same command names in ProcessCommands.
                foreach (var cmdCi in _propertiesForCommand[cmdName])
                {
                    this.Add(cmdCi);
                }
            }
            else if (shaper.ValueCouldGoAtEnd(code, out cmd, out propertyMatch)
                  && _allCommands.ContainsKey(cmd))
            {

                System.Type cmdType = _allCommands[cmd];
                // First throws InvalidOperationException if the type has no public property named
                // propertyMatch.
                var property = cmdType.GetProperties()
                    .First(p => p.Name == propertyMatch);
                var prefix = shaper.PrefixForType(property.PropertyType);
                var suffix = shaper.SuffixForType(property.PropertyType);
                // Each public static method marked AutoComplete is invoked with the property name
                // as its only argument, and results that are not AutoCompleteItems are skipped.
                // Every non-empty inner list keeps its position as the argument index. For
                // example, values in the second list get ArgumentIndex 1. Each value is formatted
                // and wrapped in the prefix and suffix chosen for the property's type.
                var matchedItems =
                          (from method in cmdType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                           let attribute = method.GetCustomAttribute<AutoCompleteAttribute>()
                           where attribute != null
                           let items = method.Invoke(null, new string[] { propertyMatch }) as AutoCompleteItems
                           where items != null
                           from list in items.Select((value, index) => new { value, index })
                           where list != null
                           && list.value.Count > 0
                           let last = list.value.Count - 1
                           from detail in list.value
                           select GetCompletionItem(
                               prefix + shaper.FormatValue(detail.Value, false) + suffix,
                               detail.Description, list.index)).ToList();
                this.AddRange(matchedItems);
            }
        }
    }
}
