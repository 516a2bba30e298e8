/*
 * Builds a list that pairs each UI command class with the scripting commands mapped to it;
 * PageViews holds this view model as its only entry. When ShowScriptingCommands runs, it loads
 * every DLL matching *UI* under the folder of the assembly that holds DeveloperEntityViewModel. It
 * then collects classes that implement ICommandBase and have "Command" in their full name, and
 * matches each entry of ScriptingCommandRepository.AllCommands to one of those classes through a
 * generic argument name found by reflection. The results are appended to ScriptCommands in name
 * order, each with its matched script command names or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;

using UI.Localization;
using System.Windows.Input;
using UI.BusinessLogic.Helpers;
using UI.Scripting.Services;
using UI.Settings;

namespace UI.WpfCore.ViewModels
{
    public class ShowScriptingCommandsViewModel : ViewBoss
    {
        public SafeObservableCollection<MapScriptToCommand> ScriptCommands { get; set; } = new SafeObservableCollection<MapScriptToCommand>();
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ShowScriptingCommandsViewModel");
        private ObservableCollection<object> _pageViews;

        /// <summary>
        /// Puts this view model into PageViews as that collection's one entry.
        /// </summary>
        public ShowScriptingCommandsViewModel() : base(new WindowParameters(null, false, null, true, true), null, true, true, true, false, null)
        {
            PageViews.Add(this);
        }

        public ObservableCollection<object> PageViews
        {
            get
            {
                if (_pageViews == null)
                {
                    _pageViews = new ObservableCollection<object>();
                }
                return _pageViews;
            }
        }


        public ICommand ShowScriptingCommands
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The search is recursive, so DLLs in subfolders are loaded too.
                    string baseDirectory = Path.GetDirectoryName(Assembly.GetAssembly(typeof(DeveloperEntityViewModel)).Location);
                    List<Assembly> assemblies = new List<Assembly>();

                    foreach (var file in Directory.GetFiles(baseDirectory, "*UI*.dll", SearchOption.AllDirectories))
                    {
                        try
                        {
                            // A file that cannot be loaded or is not a .NET assembly is logged and
                            // skipped; exceptions of any other type are not caught here.
                            Assembly assembly = Assembly.LoadFile(file);
                            assemblies.Add(assembly);
                        }
                        catch (FileLoadException ex)
                        {
                            logger.Error(ex.ToString());
                        }
                        catch (BadImageFormatException ex)
                        {
                            logger.Error(ex.ToString());
                        }
                    }
                    // The query is lazy and only runs when ToList below materialises it; it still
                    // includes interfaces and abstract types at this point, and the IsClass test
                    // below removes the interfaces.
                    var bpAssemblies = assemblies.SelectMany(a => a.GetTypes().Where(t => typeof(ICommandBase).IsAssignableFrom(t)));


                    // Find Command classes that implement ICommandBase and have "Command" in their name
                    var allUIcommand = bpAssemblies.Where(a => a.FullName.Contains("Command") && a.IsClass).ToList();

                    // Each entry's Value is a Type that is instantiated below, so each must have a
                    // public parameterless constructor.
                    var scriptCommandsMap = ScriptingCommandRepository.AllCommands;
                    var associatedScripts = new Dictionary<string, List<string>>();

                    foreach (var scriptCommand in scriptCommandsMap)
                    {
                        // Create command instance
                        var instance = Activator.CreateInstance(scriptCommand.Value);
                        //Take its scriptCommandMethod and invoke it to get its corresponding script command
                        var scriptCommandName = instance.GetType().GetMethods().FirstOrDefault(mi => mi.Name.Equals("GetCommandFromThis"))?.ReturnParameter?.Member?.DeclaringType?.GenericTypeArguments[0].Name;


                        // A script command counts as matched when some UI command's full name
                        // contains the name found above, and the first such command in the
                        // still-unsorted list wins; for example, "Foo" matches both "X.FooCommand"
                        // and "X.FooBarCommand", whichever was loaded first.
                        if (!string.IsNullOrWhiteSpace(scriptCommandName) && allUIcommand.FirstOrDefault(c => c.FullName.Contains(scriptCommandName)) != null)
                        {
                            var scriptName = allUIcommand.First(c => c.FullName.Contains(scriptCommandName)).Name;

                            // Groups script command type names under the UI command's short Name,
                            // so several scripts can map to one command.
                            if (associatedScripts.TryGetValue(scriptName, out var value))
                            {
                                value.Add(scriptCommand.Value.Name);
                            }
                            else
                            {
                                associatedScripts[scriptName] = new List<string> { scriptCommand.Value.Name };
                            }
                        }
                    }

                    //Sort all commands in alphabetical order
                    allUIcommand.Sort((c1, c2) => (c1.Name.CompareTo(c2.Name)));
                    // Sorting happens after matching, so it changes only the display order;
                    // string.CompareTo is culture-sensitive, and DummyCommand is left out of the
                    // list.
                    foreach (var c in allUIcommand)
                    {
                        if(!c.Name.Equals("DummyCommand"))
                        {
                            if (associatedScripts.TryGetValue(c.Name, out var scripts))
                            {
                                // ScriptCommands is never cleared here, so each run of the command
                                // appends another full set of rows.
                                ScriptCommands.Add(new MapScriptToCommand()
                                {
                                    CommandName = c.Name,
                                    AssociatedScripts = new ObservableCollection<string>(scripts)
                                });
                            }
                            else
                            {
                                ScriptCommands.Add(new MapScriptToCommand()
                                {
                                    CommandName = c.Name,
                                    AssociatedScripts = new ObservableCollection<string>()
                                });
                            }
                        }
                    }
                    // Notifies bindings of ScriptCommands as a whole once all rows have been
                    // added.
                    RaisePropertyChanged("ScriptCommands");
                });
            }
        }
    }

    /// <summary>
    /// One row of the list: a UI command name and the names of the script commands mapped to it.
    /// </summary>
    public class MapScriptToCommand
    {
        public string CommandName { get; set; }
        public ObservableCollection<string> AssociatedScripts { get; set; } = new ObservableCollection<string>();
        private string _selectedScript;
        public string SelectedScript
        {
            // An empty or whitespace selection is replaced on read by the first associated script,
            // or by the empty string when there are none, and that fallback is stored; for
            // example, setting null on a row with scripts A and B reads back A.
            get => !string.IsNullOrWhiteSpace(_selectedScript) 
                ? _selectedScript : _selectedScript = AssociatedScripts?.FirstOrDefault() ?? string.Empty; 
            set => _selectedScript = value;
        }
    }
}
