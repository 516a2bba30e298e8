using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Dialogs;

namespace UI.Interfaces.Commands
{
	/// <summary>
	/// An interface that defines the concerto class RemoveCubbiesCommandBase
	/// </summary>
	public interface IRemoveCubbiesCommand : ICommandBase, IDisposable, IStatusMessage
	{
		/// <summary>
		/// Gets or sets the toys to remove when this command is run.
		/// </summary>
		/// <value>
		/// The toy to remove.
		/// </value>
		IEnumerable<Cubby> ToRemove { get; set; }
	}
}
