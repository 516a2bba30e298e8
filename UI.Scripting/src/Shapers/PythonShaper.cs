/*
 * Turns .NET values into Python source text and answers questions about Python code as it is
 * typed. FormatValue sends each value to a recording path or a code-completion path. The recording
 * path emits assignment statements with numbered variable names, and the code-completion path
 * emits inline expressions. Both paths share the _currentIndex counter. ValueCouldGoAtEnd and
 * MethodOrPropertyCouldGoAtEnd read the text before the caret to find which IN_ call a variable
 * was assigned from, and they store it in _lastCommand. FindLastOpenCommand and
 * FindLastClosedCommand only return that stored value, so they depend on an earlier call.
 * ScriptSetup supplies a cached header of imports and clr assembly references.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Composition;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Scripting.Base;
using UI.Scripting.Interfaces.Services;

namespace UI.Scripting.Shapers
{
    /// <summary>
    /// Exported through System.Composition as an ILanguageShaper, so a composition container can
    /// find it by that contract when Python is the chosen language.
    /// </summary>
    [Export(typeof(ILanguageShaper))]
    public class PythonShaper : GarsaliaLightVmBase, ILanguageShaper
    {
        /// <summary>
        /// Holds the setup header after the first read of ScriptSetup; null means it has not been
        /// built yet.
        /// </summary>
        string _scriptSetup = null;
        /// <summary>
        /// Replaces every character that is not an ASCII letter, digit, underscore or asterisk with
        /// an underscore, so object names can become Python identifiers. For example, "My Part-1"
        /// followed by index 3 becomes "My_Part_13".
        /// </summary>
        static readonly Regex NamePurifier = new Regex("[^a-zA-Z0-9_*]",
            RegexOptions.CultureInvariant | RegexOptions.Compiled);

        #region ILanguageShaper Members
        /// <summary>
        /// These members give the Python call syntax that callers use to build method calls: an
        /// opening "(", a closing ")", ", " between arguments, and "()" for a call with no
        /// arguments.
        /// </summary>
        public ScriptingLanguages SupportedLanguage { get { return ScriptingLanguages.Python; } }
        public string MethodOpen { get { return "("; } }
        public string MethodClose { get { return ")"; } }
        public string ArgumentSeparator { get { return ", "; } }
        public string EmptyMethod { get { return "()"; } }

        /// <summary>
        /// With a null input, the concatenation below treats null as empty, so the result is r"".
        /// For the escaped form, the input say "hi" becomes "say \"hi\"".
        /// </summary>
        public string FormatString(string input)
        {
            // A Python raw string keeps backslashes, such as those in Windows paths, literally. It
            // cannot hold a double quote or end with a backslash, so such input is escaped instead.
            if (input != null && (input.Contains("\"") || input.EndsWith("\\")))
                return "\"" + input.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            // For example, C:\temp becomes r"C:\temp", which keeps the backslash as written.
            return "r\"" + input + "\"";
        }

        /// <summary>
        /// startingString is placed in front of the formatted value, for example "x = ". Recording
        /// produces statements that declare variables, while code completion produces expressions
        /// that can be inserted inline.
        /// </summary>
        public string FormatValue(object value, bool recording, string startingString = "")
        {
            if (recording)
            {
                return FormatValueForRecording(value, startingString);
            }
            else
            {
                return FormatValueForCodeCompletion(value, startingString);
            }
        }
        /// <summary>
        /// Supplies the numeric suffix for every generated variable name in both paths. The shown
        /// code only ever increases it, so names stay distinct for the life of this instance. It is
        /// passed by ref to the PythonExtensions helpers so that they can also take numbers from
        /// it.
        /// </summary>
        int _currentIndex = 0;
        /// <summary>
        /// The type checks run in order, and the first one that matches wins. The string check must
        /// come before the IEnumerable check, because a string is also an enumerable of chars. The
        /// specific list types must also come before the general IEnumerable branch.
        /// </summary>
        private string FormatValueForRecording(object value, string startingString = "")
        {
            if (value == null)
                return startingString + "None";

            var type = value.GetType();
            if (value is string)
                return startingString + FormatString(value as string);
            if (value is bool)
            {
                bool b = (bool)value;
                var valueString = value.ToString();
                // The bool is rendered through its string form: it counts as true only when it
                // equals bool.TrueString, and then Python's True is written; otherwise False is
                // written.
                bool trueSelected = bool.TrueString == valueString;

                return startingString + (trueSelected ? "True" : "False");
            }
            if (value is List<string>)
            {
                // Each element goes back through this method, so strings come out in their
                // FormatString form, for example List[str]([r"a", r"b"]).
                var result = "List[str]([";
                bool notFirst = false;
                (value as List<string>).ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForRecording(o, "");
                    notFirst = true;
                });
                result += "])";
                return startingString + result;
            }
            if (value is IN_UserScripts.Data.Base.IN_Data)
            {
                var data = (IN_UserScripts.Data.Base.IN_Data)value;
                // Here the assignment comes first, and startingString plus the variable name is
                // added only when startingString is not blank. For example, a name of "Box" with
                // index 0 gives Box0 = ..., followed by the caller's prefix and Box0.
                string name = NamePurifier.Replace($"{data.Name}{_currentIndex++}","_");
                return $"{name} = {PythonExtensions.PythonString(data)}" + 
                  (String.IsNullOrWhiteSpace(startingString) ? "" : $"{startingString}{name}");
            }
            if (value is List<IN_UserScripts.Data.Base.IN_Data>)
            {
                // Emits one finder object, then one lookup line per element, then the list
                // expression that is built from those variables.
                var objFinder = $"objFinder = IN_GetObject()";
                var saDataDeclarations = "";
                var saDataObjects = new Dictionary<string, string>();
                (value as List<IN_UserScripts.Data.Base.IN_Data>).ForEach((o) =>
                {
                    // The type test also skips null elements. The growing _currentIndex suffix
                    // keeps the dictionary keys distinct within the call, so Add does not throw
                    // even when two elements share a name.
                    if (o is IN_UserScripts.Data.Base.IN_Data)
                        saDataObjects.Add($"{NamePurifier.Replace(o.Name, "_")}{_currentIndex++}", o.Path);
                });
                foreach (var item in saDataObjects)
                {
                    saDataDeclarations += $"{item.Key} = objFinder.FindData(\"{item.Value}\")\n";
                }

                // The variable names are joined in the order they were added, giving, for example,
                // List[IN_Data]([Box0,Lid1]).
                var names = String.Join(",", saDataObjects.Select(s=>s.Key));
                string saDataObjectDeclarations = $"List[IN_Data]([{names}])";
                return objFinder + "\n" + saDataDeclarations + 
                  (String.IsNullOrWhiteSpace(startingString) ? "" : $"{startingString}{saDataObjectDeclarations}");
            }
            if (value is IN_UserScripts.Data.Base.IN_DataLocation)
            {
                var location = (IN_UserScripts.Data.Base.IN_DataLocation)value;
                string name = NamePurifier.Replace($"{location.Name}{_currentIndex++}","_");
                return $"{name} = {PythonExtensions.PythonString(location)}" + 
                  (String.IsNullOrWhiteSpace(startingString) ? "" : $"{startingString}{name}");
            }
            if (value is List<IN_UserScripts.Data.Base.IN_DataLocation>)
            {
                // This mirrors the IN_Data list branch, except that it looks up items with
                // FindDataLocation and builds the list as List[IN_DataLocation].
                var objFinder = $"objFinder = IN_GetObject()";
                var saDataDeclarations = "";
                var saDataObjects = new Dictionary<string, string>();
                (value as List<IN_UserScripts.Data.Base.IN_DataLocation>).ForEach((o) =>
                {
                    if (o is IN_UserScripts.Data.Base.IN_DataLocation)
                        saDataObjects.Add($"{NamePurifier.Replace(o.Name, "_")}{_currentIndex++}", o.Path);
                });
                foreach (var item in saDataObjects)
                {
                    saDataDeclarations += $"{item.Key} = objFinder.FindDataLocation(\"{item.Value}\")\n";
                }

                var names = String.Join(",", saDataObjects.Select(s=>s.Key));
                string saDataObjectDeclarations = $"List[IN_DataLocation]([{names}])";
                return objFinder + "\n" + saDataDeclarations + 
                  (String.IsNullOrWhiteSpace(startingString) ? "" : $"{startingString}{saDataObjectDeclarations}");
            }
            if (value is List<IN_UserScripts.Data.IN_NVector>)
            {
                string saDataObjectDeclarations = "";
                var saDataObjects = new Dictionary<string, string>();
                (value as List<IN_UserScripts.Data.IN_NVector>).ForEach((o) =>
                {
                    // Every vector gets its own unitVectorN variable, and the list expression
                    // built below refers to those names.
                    string name = $"unitVector{_currentIndex++}";
                    var declaration = name + " = " + PythonExtensions.PythonString(o);
                    saDataObjects.Add(name, declaration);
                });
                foreach (var item in saDataObjects)
                {
                    saDataObjectDeclarations += item.Value;
                }

                var names = String.Join(",", saDataObjects.Select(s => s.Key));
                string saDataObject = $"List[IN_NVector]([{names}])";
                return saDataObjectDeclarations +
                  (String.IsNullOrWhiteSpace(startingString) ? "" : $"{startingString}{saDataObject}");
            }

            if (value is List<IN_UserScripts.Data.IN_CADSelection>)
            {
                string saDataObjectDeclarations = "";
                var saDataObjects = new List<string>();
                (value as List<IN_UserScripts.Data.IN_CADSelection>).ForEach((o) =>
                {
                    // The name takes its number before the helper runs, and the helper receives
                    // the same counter by ref. Item1 is written before the assignment, and Item2
                    // is the right-hand side.
                    string name = $"cadSelection{_currentIndex++}";
                    var cadSelection = PythonExtensions.PythonString(o, ref _currentIndex);
                    saDataObjectDeclarations += cadSelection.Item1;
                    saDataObjectDeclarations += name + " = " + cadSelection.Item2;
                    saDataObjects.Add(name);
                });
                
                var names = String.Join(",", saDataObjects);
                string saDataObject = $"List[IN_CADSelection]([{names}])";
                // The result starts with a newline, so the emitted declarations begin on a fresh
                // line after whatever text comes before them.
                return "\n" + saDataObjectDeclarations +
                  (String.IsNullOrWhiteSpace(startingString) ? "" : $"{startingString}{saDataObject}");
            }
            // This is the general fallback for any other enumerable. It produces a plain Python
            // list literal whose elements are formatted one at a time by this method.
            if (value is IEnumerable)
            {
                var result = "[";
                bool notFirst = false;
                (value as IEnumerable).Cast<object>().ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForRecording(o, "");
                    notFirst = true;
                });
                result += "]";
                return startingString + result;
            }
            if (value is IN_UserScripts.Data.IN_CADSelection)
            {
                // The CAD, ray and vector branches below follow the same pattern: they take a
                // named variable from the counter and write a name = expression assignment. The
                // helper's Item1 output comes first where the helper returns a pair.
                string name = $"cadSelection{_currentIndex++}";
                var cadSelection = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADSelection, ref _currentIndex);
                cadSelection.Item1 += name + " = " + cadSelection.Item2;
                return startingString + cadSelection.Item1;
            }
            if (value is IN_UserScripts.Data.IN_CADSelectionDetails)
            {
                string name = $"details{_currentIndex++}";
                var cadDetails = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADSelectionDetails, ref _currentIndex);
                cadDetails.Item1 += name + " = " + cadDetails.Item2;
                return startingString + cadDetails.Item1;
            }
            if (value is IN_UserScripts.Data.IN_CADModelEntityWrapper)
            {
                string name = $"wrapper{_currentIndex++}";
                var cadDetails = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADModelEntityWrapper, ref _currentIndex);
                cadDetails.Item1 += name + " = " + cadDetails.Item2;
                return startingString + cadDetails.Item1;
            }
            if (value is IN_UserScripts.Data.IN_CADEntityDetails)
            {
                string name = $"entityDetails{_currentIndex++}";
                var details = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADEntityDetails);
                details = name + " = " + details;
                return startingString + details;
            }
            if (value is IN_UserScripts.Data.IN_Ray)
            {
                string name = $"ray{_currentIndex++}";
                var ray = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_Ray, ref _currentIndex);
                // Only the ray assignment gets a trailing newline added here.
                ray.Item1 += name + " = " + ray.Item2 + "\n";
                return startingString + ray.Item1;
            }
            if (value is IN_UserScripts.Data.IN_UnitVector)
            {
                string name = $"unitVector{_currentIndex++}";
                var uv = name + " = " + PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_UnitVector);
                return startingString + uv;
            }
            if (value is IN_UserScripts.Data.IN_NVector)
            {
                string name = $"nVector{_currentIndex++}";
                var nv = name + " = " + PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_NVector);
                return startingString + nv;
            }
            // Any other reference type is quoted from its ToString text.
            if (type.IsClass)
                return startingString + FormatString(value.ToString());
            // Value types are converted with the invariant culture, so 1.5 becomes 1.5 and not
            // 1,5, whatever the current locale is.
            return startingString + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Takes the same order of type checks as the recording path, but it emits expressions
        /// instead of declared variables. The CAD selection list is the only case that still writes
        /// assignments.
        /// </summary>
        private string FormatValueForCodeCompletion(object value, string startingString = "")
        {
            if (value == null)
                return startingString + "None";

            var type = value.GetType();
            if (value is string)
                return startingString + FormatString(value as string);
            if (value is bool)
            {
                bool b = (bool)value;
                var valueString = value.ToString();
                bool trueSelected = bool.TrueString == valueString;

                return startingString + (trueSelected ? "True" : "False");
            }
            if (value is List<string>)
            {
                var result = "List[str]([";
                bool notFirst = false;
                (value as List<string>).ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForCodeCompletion(o, "");
                    notFirst = true;
                });
                result += "])";
                return startingString + result;
            }
            if (value is IN_UserScripts.Data.Base.IN_Data)
            {
                var data = (IN_UserScripts.Data.Base.IN_Data)value;
                // In code completion, a single data object or data location becomes the helper's
                // expression text alone.
                return PythonExtensions.PythonString(data);
            }
            if (value is List<IN_UserScripts.Data.Base.IN_Data>)
            {
                // Elements are formatted one at a time by this method, so each becomes its inline
                // PythonString expression inside the List[IN_Data] wrapper.
                var result = "List[IN_Data]([";
                bool notFirst = false;
                (value as List<IN_UserScripts.Data.Base.IN_Data>).ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForCodeCompletion(o, "");
                    notFirst = true;
                });
                result += "])";
                return startingString + result;
            }
            if (value is IN_UserScripts.Data.Base.IN_DataLocation)
            {
                var data = (IN_UserScripts.Data.Base.IN_DataLocation)value;
                return PythonExtensions.PythonString(data);
            }
            if (value is List<IN_UserScripts.Data.Base.IN_DataLocation>)
            {
                var result = "List[IN_DataLocation]([";
                bool notFirst = false;
                (value as List<IN_UserScripts.Data.Base.IN_DataLocation>).ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForCodeCompletion(o, "");
                    notFirst = true;
                });
                result += "])";
                return startingString + result;
            }
            if (value is List<IN_UserScripts.Data.IN_NVector>)
            {
                var result = "List[IN_NVector]([";
                bool notFirst = false;
                (value as List<IN_UserScripts.Data.IN_NVector>).ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForCodeCompletion(o, "");
                    notFirst = true;
                });
                result += "])";
                return startingString + result;
            }
            if (value is List<IN_UserScripts.Data.IN_CADSelection>)
            {
                string saDataObjectDeclarations = "";
                var saDataObjects = new List<string>();
                (value as List<IN_UserScripts.Data.IN_CADSelection>).ForEach((o) =>
                {
                    string name = $"cadSelection{_currentIndex++}";
                    var cadSelection = PythonExtensions.PythonString(o, ref _currentIndex);
                    saDataObjectDeclarations += cadSelection.Item1;
                    saDataObjectDeclarations += name + " = " + cadSelection.Item2;
                    saDataObjects.Add(name);
                });

                var names = String.Join(",", saDataObjects);
                string saDataObject = $"List[IN_CADSelection]([{names}])";
                // Unlike the recording path, startingString and the list expression are always
                // added here, even when startingString is blank.
                return "\n" + saDataObjectDeclarations + startingString + saDataObject;
            }
            if (value is IEnumerable)
            {
                var result = "[";
                bool notFirst = false;
                (value as IEnumerable).Cast<object>().ForEach((o) =>
                {
                    if (notFirst)
                        result += ", ";
                    result += FormatValueForCodeCompletion(o, "");
                    notFirst = true;
                });
                result += "]";
                return startingString + result;
            }
            if (value is IN_UserScripts.Data.IN_CADSelection)
            {
                // The helper's two parts are joined directly, with no variable name or assignment
                // between them.
                var cadSelection = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADSelection, ref _currentIndex);
                cadSelection.Item1 += cadSelection.Item2;
                return startingString + cadSelection.Item1;
            }
            if (value is IN_UserScripts.Data.IN_CADSelectionDetails)
            {
                var cadDetails = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADSelectionDetails, ref _currentIndex);
                cadDetails.Item1 += cadDetails.Item2;
                return startingString + cadDetails.Item1;
            }
            if (value is IN_UserScripts.Data.IN_CADModelEntityWrapper)
            {
                var cadDetails = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADModelEntityWrapper, ref _currentIndex);
                cadDetails.Item1 += cadDetails.Item2;
                return startingString + cadDetails.Item1;
            }
            if (value is IN_UserScripts.Data.IN_CADEntityDetails)
            {
                var details = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_CADEntityDetails);
                // A null result from the helper becomes an empty string, so only startingString is
                // returned.
                details = details ?? "";
                return startingString + details;
            }
            if (value is IN_UserScripts.Data.IN_Ray)
            {
                var ray = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_Ray, ref _currentIndex);
                ray.Item1 += ray.Item2 + "\n";
                return startingString + ray.Item1;
            }
            if (value is IN_UserScripts.Data.IN_UnitVector)
            {
                var uv = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_UnitVector);
                uv = uv ?? "";
                return startingString + uv;
            }
            if (value is IN_UserScripts.Data.IN_NVector)
            {
                var nv = PythonExtensions.PythonString(value as IN_UserScripts.Data.IN_NVector);
                nv = nv ?? "";
                return startingString + nv;
            }
            if (type.IsClass)
                return startingString + FormatString(value.ToString());
            return startingString + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Precondition: script must have at least one character, because its first character is
        /// dropped before it is split into arguments.
        /// </summary>
        public string FormatMethod(string script, bool recording, bool haveMore, object value, Type argType)
        {
            var start = script.Substring(1);
            // When there are no arguments, the last argument is treated as an empty string, so a
            // "[" prefix will be added.
            var lastArgument = ParseArguments(start).LastOrDefault() ?? "";
            // The added brackets apply only when the argument type is exactly IEnumerable<string>.
            // The "[" is skipped when the previous argument already opened a bracket, and "])" is
            // added only when no more values follow. For example, with lastArgument [r"a" and
            // haveMore false, the value is followed by "])".
            if (argType != typeof(string)
                && argType == typeof(IEnumerable<string>))
            {
                return (lastArgument.Contains("[") ? "" : "[")
                  + FormatValue(value, recording, "") + (haveMore ? "" : "])");
            }
            return FormatValue(value, recording, "");
        }

        /// <summary>
        /// Spots text like "x.Width = " at the caret. For example, with "x = IN_Foo()\nx.Width = ",
        /// propertyMatch becomes "Width" and commandMatch becomes "IN_Foo".
        /// </summary>
        public bool ValueCouldGoAtEnd(string code, out string commandMatch, out string propertyMatch)
        {
            commandMatch = null;
            propertyMatch = null;

            // Text of 10 characters or fewer is rejected outright, even if it ends with " = ".
            if (code.EndsWith(" = ") && code.Length > 10)
            {
                // Length minus 4 is the last character before the trailing " = ". The loop walks
                // left from there, collecting letters and digits.
                int index = code.Length - 4;
                char letter = code[index];
                string propertyName = "";
                while (Char.IsLetterOrDigit(letter))
                {
                    propertyName = letter + propertyName;
                    if (--index < 0)
                        break;
                    letter = code[index];
                }
                // A property name counts only when a '.' comes right before it and that dot is not
                // at position 0. Otherwise the method returns false with propertyMatch still null.
                if (index < 1 || code[index] != '.')
                    return false;

                propertyMatch = propertyName;
                // Passing the text up to and including the dot lets MethodOrPropertyCouldGoAtEnd
                // find the variable in front of the dot.
                return MethodOrPropertyCouldGoAtEnd(code.Substring(0, index + 1), out commandMatch);
            }
            return false;
        }

        public bool CommandCouldGoAtEnd(string code)
        {
            // Suggests commands once the typed text ends with the IN_ prefix.
            return code.EndsWith("IN_");
        }

        /// <summary>
        /// Written only by MethodOrPropertyCouldGoAtEnd and read by FindLastCommand.
        /// </summary>
        private string _lastCommand = null;
        public bool MethodOrPropertyCouldGoAtEnd(string code, out string commandMatch)
        {
            commandMatch = null;
            // Cleared at the start of each call, so any call that fails also leaves no stored
            // command behind.
            _lastCommand = null;
            if (String.IsNullOrWhiteSpace(code))
                return false;
            if (code?.Last() == '.' && code.Length > 3)
            {
                // Starts just before the final dot and walks left to collect the variable name.
                // For "a = IN_Box()\na.", that name is "a".
                int index = code.Length - 2;
                char letter = code[index];
                string commandStart = "";
                while (Char.IsLetterOrDigit(letter))
                {
                    commandStart = letter + commandStart;
                    if (--index < 0)
                        break;
                    letter = code[index];
                }
                // commandStart holds only letters and digits, so it adds no regex metacharacters.
                // Match finds the first assignment in the code, such as "a = IN_Box", and the
                // group then captures "Box".
                Regex regx = new Regex("(?:\\s|^)" + commandStart + "\\s?=\\s?IN_(\\w+)");
                var match = regx.Match(code);

                if (match.Success && match.Groups.Count == 2)
                {
                    // The captured group is returned with the IN_ prefix put back, for example
                    // IN_Box.
                    commandMatch = "IN_" + match.Groups[1].Value;
                    _lastCommand = commandMatch;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits argument text at commas that are outside square brackets. Empty pieces are
        /// dropped and spaces are kept. For example, "a, [b, c], d" gives "a", " [b, c]" and " d".
        /// Bracket tracking is a single flag, so the first ']' ends it.
        /// </summary>
        private List<string> ParseArguments(string ctor)
        {
            string currentArgStatement = "";

            List<string> arguments = new List<string>();

            bool inArray = false;
            foreach (char x in ctor)
            {
                switch (x)
                {
                    case ',':
                        if (inArray)
                            currentArgStatement += x;
                        else if (!string.IsNullOrEmpty(currentArgStatement))
                        {
                            arguments.Add(currentArgStatement);
                            currentArgStatement = "";
                        }
                        break;
                    case '[':
                        currentArgStatement += x;
                        inArray = true;
                        break;
                    case ']':
                        inArray = false;
                        currentArgStatement += x;
                        break;
                    default:
                        currentArgStatement += x;
                        break;
                }
            }
            if (!string.IsNullOrEmpty(currentArgStatement))
            {
                arguments.Add(currentArgStatement);
            }

            return arguments;
        }

        public string ScriptSetup
        {
            get
            {
                // The header is built once, on the first read, and later reads return the cached
                // text.
                if (_scriptSetup == null)
                {
                    _scriptSetup =
@"import clr
import os
import sys
";

                    // Adds references to the application's assemblies through clr. The star
                    // imports then make their namespaces available, including the IN_ types and
                    // List that the formatted values use.
                    _scriptSetup +=
@"clr.AddReference('System')
clr.AddReference('UI.Scripting')
clr.AddReference('UI.BusinessLogic')
clr.AddReference('UI.Interfaces')
clr.AddReference('UI.Settings')
clr.AddReference('IN_UserScripts')
from System import *
from System.Collections.Generic import *
from UI.Scripting import *
from IN_UserScripts import *
from IN_UserScripts.Actions import *
from IN_UserScripts.Actions.Base import *
from IN_UserScripts.Data import *
from IN_UserScripts.Data.Base import *
";
                }
                return _scriptSetup;
            }
        }

        /// <summary>
        /// Succeeds when a command was stored by the most recent MethodOrPropertyCouldGoAtEnd call.
        /// It returns that command whatever code is passed.
        /// </summary>
        public bool FindLastOpenCommand(string code, out string name)
        {
            name = FindLastCommand(code, true);
            return !string.IsNullOrWhiteSpace(name);
        }

        /// <summary>
        /// Returns the command that MethodOrPropertyCouldGoAtEnd last stored, or null when that
        /// call failed or has not been made.
        /// </summary>
        private string FindLastCommand(string code, bool open)
        {
            return _lastCommand;
        }

        public bool FindLastClosedCommand(string code, out string name)
        {
            name = FindLastCommand(code, false);
            return !string.IsNullOrWhiteSpace(name);
        }

        /// <summary>
        /// This pairs with SuffixForType. For example, List&lt;string&gt; gives "List[String]([";
        /// an array such as string[] has no generic arguments, so it gets "["; strings and value
        /// types get null.
        /// </summary>
        public string PrefixForType(Type type)
        {
            if (type == typeof(string) || type.IsValueType)
                return null;
            if (typeof(IList).IsAssignableFrom(type) && type.GenericTypeArguments?.Length > 0)
                return "List[" + type.GenericTypeArguments[0].Name + "]([";
            if (typeof(IEnumerable).IsAssignableFrom(type))
                return "[";
            return null;
        }
        /// <summary>
        /// Closes whatever PrefixForType opened: "])" for generic lists, "]" for other enumerables,
        /// and null in every other case.
        /// </summary>
        public string SuffixForType(Type type)
        {
            if (type == typeof(string) || type.IsValueType)
                return null;
            if (typeof(IList).IsAssignableFrom(type) && type.GenericTypeArguments?.Length > 0)
                return "])";
            if (typeof(IEnumerable).IsAssignableFrom(type))
                return "]";
            return null;
        }

        public bool IsLineExecutable(string line)
        {
            line = line?.Trim();
            // A line that is blank or, after trimming, starts with '#' (a Python comment) has
            // nothing to run.
            if (String.IsNullOrWhiteSpace(line) || line[0] == '#')
                return false;
            return true;
        }
        private bool FindLastWord(string code, out string word, out char delimitingChar, bool checkDotChar)
        {
            word = null;
            delimitingChar = ' ';
            int index = code.LastIndexOf(' ');
            int lastReturnIndex = code.LastIndexOf('\n');
            int lastDotIndex = code.LastIndexOf('.');
            if (lastReturnIndex > index)
            {
                delimitingChar = '\n';
                index = lastReturnIndex;
            }
            if (checkDotChar && lastDotIndex > index)
            {
                delimitingChar = '.';
                index = lastDotIndex;
            }
            if (index < 1 || ++index >= code.Length)
                return false;
            bool stillLooking = true;
            while (stillLooking)
            {
                word += (code[index++]);
                if (index >= code.Length || !Char.IsLetterOrDigit(code[index]))
                    stillLooking = false;
            }
            return word.Length > 0;
        }
        #endregion
    }
}
