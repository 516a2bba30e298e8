/*
 * Refreshable view contract exposing projection settings as its data context.
 */
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.Interfaces
{
	public interface ISelectProjectionPlane : IRefreshable
	{
		IHaveProjectionSettings DataContext { get; }
	}
}
