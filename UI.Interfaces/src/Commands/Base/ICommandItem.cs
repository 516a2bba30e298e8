/*
 * Exposes a settable sequence of child user actions under one command item.
 */
using System.Collections.Generic;

namespace UI.Interfaces.Commands.Base;

public interface ICommandItem
{
	IEnumerable<IUserAction> Children { get; set; }
}
