using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using UI.Interfaces.Data;

namespace UI.Interfaces.Commands.Base
{
	/// <summary>
	/// An interface that defines a class that holds on to a command that has been undone and can be redone.
	/// </summary>
	public interface ICommandRedoer : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Adds a redo command.
		/// </summary>
		/// <param name="cmd">The command.</param>
		void AddRedo(ICommandBase cmd);

		/// <summary>
		/// Gets the redo last command.
		/// </summary>
		/// <value>
		/// The redo last.
		/// </value>
		IAsyncCommand RedoLast { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ICommandRedoer"/> can redo last.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance can redo; otherwise, <c>false</c>.
		/// </value>
		bool CanRedo { get; }

		/// <summary>
		/// Clears the stored on hand redo stack.
		/// </summary>
		void Clear();

		/// <summary>
		/// Gets the name of this instance for the menu item.
		/// </summary>
		/// <value>
		/// The name of this instance.
		/// </value>
		string MenuName { get; }

		/// <summary>
		/// Gets or sets the facade.
		/// </summary>
		/// <value>
		/// The facade.
		/// </value>
		IFacade Facade { get; set; }

		/// <summary>
		/// Gets the redos.
		/// </summary>
		/// <value> The redos.</value>
		ReadOnlyCollection<UndoRedoStackItem> Redos { get; }

		/// <summary>
		/// Redoes the specified selected line.
		/// </summary>
		/// <value>
		/// The redo.
		/// </value>
		IAsyncCommand<UndoRedoStackItem> Redo { get; }

		/// <summary>
		/// Raises the changes.
		/// </summary>
		void RaiseChanges();
	}
}
