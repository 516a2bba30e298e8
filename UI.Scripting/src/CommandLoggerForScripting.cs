/*
 * Records executed commands as Python snippets so that undo and history clearing keep the snippet
 * list in step with the command history. Every logged command becomes a SnippetDetail that shares
 * the one Python interpreter created in the constructor. Commands run on behalf of a parent are
 * also grouped under that parent, so undoing the parent can remove its whole group. Disposal
 * releases the interpreter after the base cleanup.
 */
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Scripting.Interfaces.Services;
using UI.Scripting.Models;

namespace UI.Scripting
{
    [Export(typeof(ICommandLogger))]
    public class CommandLoggerForScripting : GarsaliaLightVmBase, ICommandLogger
    {
        /// <summary>
        /// Created once and shared by every SnippetDetail built here, so disposing it in OnDispose
        /// affects all of them.
        /// </summary>
        private readonly ILanguageInterpreter _languageInterpreter;
        /// <summary>
        /// Keys are parent commands and values are the snippets logged for commands they ran; an
        /// entry is dropped when its parent is undone or the history is cleared.
        /// </summary>
        private readonly Dictionary<ICommandBase, List<SnippetDetail>> _linkedSnippets = new Dictionary<ICommandBase, List<SnippetDetail>>();
        private readonly SnippetDetails _snippetDetails;

        public CommandLoggerForScripting()
        {
            _languageInterpreter = new Interpreters.PythonInterpreter();
            _snippetDetails = new SnippetDetails(_languageInterpreter);
        }

        public ISnippetDetails SnippetDetails => _snippetDetails;

        /// <summary>
        /// Creates a snippet detail from a command and adds it to the list of links to the parent (important for undo/redo)
        /// </summary>
        /// <param name="parent">Parent whom ran the command</param>
        /// <param name="cmd">Command to execute</param>
        public void LogLinkedCommandRan(ICommandBase parent, ICommandBase cmd)
        {
            // If either argument is null the call is ignored, so nothing is logged or linked.
            if (parent == null || cmd == null)
            {
                return;
            }

            SnippetDetail sd = new SnippetDetail(_languageInterpreter, "Python") { Command = new LoggableCommand(ExecutionType.Execute, cmd) };
            // The first child logged for a parent creates that parent's list; later children are
            // appended to it.
            if (!_linkedSnippets.ContainsKey(parent))
            {
                _linkedSnippets.Add(parent, new List<SnippetDetail>());
            }
            _linkedSnippets[parent].Add(sd);
            // A linked snippet is also added to the main list, so undo can find it as a group
            // through the parent.
            _snippetDetails.Add(sd);
        }

        public void LogCommandRan(ICommandBase cmd)
        {
            _snippetDetails.Add(new SnippetDetail(_languageInterpreter, "Python") { Command = new LoggableCommand(ExecutionType.Execute, cmd) });
        }

        public void LogCommandUndone(ICommandBase cmd)
        {
            // A command logged directly is matched first, and only its first matching snippet is
            // removed.
            SnippetDetail sd = _snippetDetails.FirstOrDefault(d => d.Command.Command == cmd);
            if (sd != null)
            {
                _snippetDetails.Remove(sd);
            }
            else
            {
                // The parent lookup runs only when no snippet wraps the command itself. It removes
                // every snippet logged under that parent and then forgets the parent.
                if (_linkedSnippets.TryGetValue(cmd, out List<SnippetDetail> linked))
                {
                    _snippetDetails.RemoveAll(s => linked.Contains(s));
                    _linkedSnippets.Remove(cmd);
                }
            }
        }

        public void CommandHistoryCleared()
        {
            _snippetDetails.Clear();
            _linkedSnippets.Clear();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _languageInterpreter.Dispose();
        }
    }
}
