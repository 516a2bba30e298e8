/*
 * Declares the undo side of running commands. Commands are pushed with AddUndo and undone through
 * the async commands or UndoCommands, and a Redoer is linked in through its setter.
 * Property-change notification lets bindings follow CanUndo, MenuName and Undos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace UI.Interfaces.Commands.Base
{
	/// <summary>The undo stack of a command runner (UI.BusinessLogic.Facade.CommandUndoer).</summary>
	public interface ICommandUndoer : INotifyPropertyChanged, IDisposable
	{
		ICommandRedoer Redoer { get; set; }
		string MenuName { get; }
		IAsyncCommand UndoLast { get; }
		IAsyncCommand<object> Undo { get; }
		ICommand ClearAll { get; }
		bool CanUndo { get; }
		IList<UndoRedoStackItem> Undos { get; }
		void AddUndo(ICommandBase cmd);
		Task UndoCommands(IEnumerable<ICommandBase> cmds);
		void Clear();
	}
}
