using System.Threading.Tasks;
using UI.Interfaces.UI;

namespace UI.Interfaces;

/// <summary>
/// An interface to abstract Application functionality.
/// </summary>
public interface IApplicationHelper
{
	/// <summary>
	/// Kills the application with prejudice.
	/// </summary>
	/// <returns></returns>
	Task KillApplication();

	/// <summary>
	/// Gets the first window of a given type.
	/// </summary>
	/// <typeparam name="TWindowType">Given Window Type</typeparam>
	/// <returns>The first window, or null if not present.</returns>
	IGarsaliaWindow FirstWindowOfType<TWindowType>()
		where TWindowType : class, IGarsaliaWindow;

	
	/// <summary>
	/// Shuts down the current thread on the Application.
	/// </summary>
	void ShutdownCurrentThread();

	/// <summary>
	/// Shows the main window in fennovan
	/// </summary>
	/// <returns>A task you can await for the switch over to come to completion.</returns>
	Task ShowMainWindowForFennoVan();
}
