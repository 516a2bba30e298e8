/*
 * Contract for writing and inspecting script text in one language. It gives tokens for method
 * calls and arguments, setup text, and formatting of strings, values and method calls. It also
 * covers per-type prefixes and suffixes, checks on what may follow the end of some code, lookups
 * of the last open or closed command, and a test for whether a line is executable.
 */
using System;
using IronPython.Runtime;
using UI.Scripting.Base;

namespace UI.Scripting.Interfaces.Services
{
    public interface ILanguageShaper
    {
        ScriptingLanguages SupportedLanguage { get; }

        string MethodOpen { get; }

        string MethodClose { get; }

        string ArgumentSeparator { get; }

        string EmptyMethod { get; }

        string FormatString(string input);

        string FormatValue(object value, bool recorder, string startingString = "");

        bool CommandCouldGoAtEnd(string code);

        bool MethodOrPropertyCouldGoAtEnd(string code, out string commandMatch);

        bool ValueCouldGoAtEnd(string code, out string commandMatch, out string propertyMatch);

        string ScriptSetup { get; }

        string FormatMethod(string script, bool recording, bool havemore, object value, Type argumentType);

        bool FindLastOpenCommand(string code, out string name);

        bool FindLastClosedCommand(string code, out string name);

        string PrefixForType(Type propPropertyType);

        string SuffixForType(Type propPropertyType);

        bool IsLineExecutable(string line);
    }
}
