using System;
using System.Threading.Tasks;

namespace UI.Interfaces
{
/// <summary>
/// Defines the interface for a class which listens to the Application State via publish/subscribe semantics
/// </summary>
public interface IAppProjectNotify
{
	/// <summary>
	/// Method to register an event on a class that subscribes
	/// </summary>
	/// <param name="evt">The event to register a method callback into the class</param>
	/// <param name="action">The Action callback to subscribe.</param>
	/// <returns>An IDisposable implementation that will unhook the registration when disposed.</returns>
	IDisposable RegisterAppEvent(AppProjectEvent evt, Func<object, Task> action);

	/// <summary>
	/// Method to publish an event to all subscribers
	/// </summary>
	/// <remarks>
	/// This method does NOT await the subscribing calls before returning.
	/// </remarks>
	/// <param name="evt">The event type to fire.</param>
	/// <param name="payload">The payload to pass along with the event.</param>
	/// <returns>A task to await on..</returns>
	Task FireAppEvent(AppProjectEvent evt, object payload = null);
}
}
