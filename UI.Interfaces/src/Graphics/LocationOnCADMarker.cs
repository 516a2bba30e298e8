using System;
using GARSALIA.Core;
using UI.Interfaces.Data;

namespace UI.Interfaces.Graphics
{
/// <summary>
/// Used in the Watch Window to show a marker on the CAD and pass CAD location information
/// when showing a cross section view that can be clicked (etc).
/// </summary>
public class LocationOnCADMarker
{
	public NVector Pt { get; set; }
	public NUnitVector Normal { get; set; }
	/// <summary>
	/// Stays -1 until an index is assigned.
	/// </summary>
	public int PtIndex { get; set; } = -1;
	public ICadComponentSelection CadInfo { get; set; }
	/// <summary>
	/// By default the marker is shown on mouse over.
	/// </summary>
	public bool ShowOnMouseOver { get; set; } = true;
	public CadLocationType Type { get; set; }
}
}
