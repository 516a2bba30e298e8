using System;
using System.Threading.Tasks;
using UI.Interfaces.Data;

namespace UI.Interfaces
{
	/// <summary>
	/// Multi edit panels (active tiles, criteria editors) will likely provide us this interface
	/// so we can manage when UI refreshes only happen once when we have a large multi selection,
	/// and to allow us to know how many edits they have remaining.
	/// </summary>
	public interface IMultiPanel : IRefreshable
	{
		/// <summary>
		/// Suppresses multi-edit redraws.
		/// </summary>
		/// <remarks>
		/// To reenable, call <see cref="EnableMultiEditRefreshes"/>.
		/// </remarks>
		void SuppressMultiEditRefreshes();

		/// <summary>
		/// Enables the multi edit refreshes.
		/// </summary>
		/// <returns>On a background thread, the elements are refreshed and then we return.  The task allows
		/// you to await this refresh if you so choose.</returns>
		Task EnableMultiEditRefreshes();

		/// <summary>
		/// Removes the item from this panel.
		/// </summary>
		/// <param name="toyVmToRemove">The toy vm to remove.</param>
		void RemoveItemFromPanel(IToyViewModel toyVmToRemove);
	}
}
