using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Dialogs;

namespace UI.Interfaces.Commands
{
	/// <summary>
	/// An interface that describes the concerto class RemoveToysCommand.
	/// </summary>
	public interface IRemoveToysCommand : ICommandBase, IDisposable, IStatusMessage
	{
		/// <summary>
		/// Gets or sets the toys to remove when this command is run.
		/// </summary>
		/// <value>
		/// The toy to remove.
		/// </value>
		IEnumerable<Toy> ToRemove { get; set; }
	}
}
