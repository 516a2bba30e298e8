/*
 * Contract for turning commands into one language's script text for a log; SnippetDetails calls
 * Reset on clear and DecrementCount on each removal.
 */
using System;
using System.Runtime.CompilerServices;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Scripting.Base;

namespace UI.Scripting.Interfaces.Services
{
    public interface ILanguageInterpreter : IDisposable
    {
        ScriptingLanguages SupportedLanguage { get; }
        bool InterpretForLog(ICommandBase command, out string interpretation);

        void Reset();
        void DecrementCount();
    }
}
