using System.Runtime.CompilerServices;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;

namespace UI.Interfaces
{
/// <summary>
/// Defines an interface describing a callout the UI can display.  Our ICallout handling code is transitioning to use this
/// as the primary interface for passing around callouts.  It should eventually replace the old ICallout interfac.
/// </summary>
public interface ICalloutInformation
{
	/// <summary>
	/// The XML template to use to render the graphics for this callout.
	/// </summary>
	string Template { get; }

	/// <summary>
	/// The point in the base model space that callout will connect to to display an arrow
	/// and line.
	/// </summary>
	/// <returns></returns>
	NVector GetAnchor();

	/// <summary>
	/// Gets the toy that is this callout's target.
	/// </summary>
	/// <remarks>
	/// All calloutableproperty callouts have one of these..built on the fly.
	/// </remarks>
	Toy TargetToy { get; }

	/// <summary>
	/// Returns true if the callout has a non-empty string that describes the callout, suitable
	/// for display.
	/// </summary>
	bool HasCalloutData { get; }

	/// <summary>
	/// Returns true if the callout has a non-empty list of properties that will display in the expanded callout.
	/// </summary>
	bool HasExpandedCalloutData { get; }
}
}
