using GARSALIA.Data.Framework;
using UI.Interfaces.Data;

namespace UI.Interfaces
{
	/// <summary>
	/// A callout that is open.  The CalloutInfo property may change over time, so make
	/// sure to bind to it correctly.
	/// </summary>
	public interface ICalloutProvider : IRefreshable
	{
		/// <summary>
		/// Gets information about this callout suitable for display in a callout view.
		/// </summary>
		ICalloutInformation CalloutInfo { get; }

		/// <summary>
		/// Subscribers should watch this together with CalloutInfo, since both can change while
		/// open.
		/// </summary>
		VisibilityState VisibilityState { get; }
	}
}
