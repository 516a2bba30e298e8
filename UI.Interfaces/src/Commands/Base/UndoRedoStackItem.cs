/*
 * Pairs a command with a flag fixed at construction that marks whether the entry belongs to undo
 * or redo; disposing the entry disposes the command and drops it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UI.Interfaces.Commands.Base;

public class UndoRedoStackItem : IDisposable, INotifyPropertyChanged
{
	public UndoRedoStackItem(bool undo, ICommandBase cmd)
	{
		InUndo = undo;
		Command = cmd;
	}

	public ICommandBase Command { get; private set; }
	public bool InUndo { get; }

	public void Dispose()
	{
		// Command is null after the first call, so the null-conditional makes a repeated Dispose
		// do nothing.
		Command?.Dispose();
		Command = null;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
